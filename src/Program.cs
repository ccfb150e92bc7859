/*
 * Starts the client by running the Windows Forms message loop on a new CMain.
 */
using System;
using System.Windows.Forms;

namespace Client
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.Run(new CMain());
        }
    }
}
