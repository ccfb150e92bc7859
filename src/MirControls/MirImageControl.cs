using System.Drawing;
using Client.MirGraphics;

namespace Client.MirControls
{
    public class MirImageControl : MirControl
    {
        public MLibrary Library;
        public int Index;
        public bool DrawImage = true, AutoSize = true, GrayScale;
        private bool _sized;

        /// <summary>
        /// Follows the image unless a size was set or AutoSize is off.
        /// </summary>
        public override Size Size
        {
            get { return _sized || !AutoSize || Library == null ? base.Size : Library.GetSize(Index); }
            set
            {
                _sized = true;
                base.Size = value;
            }
        }

        protected virtual int DrawIndex => Index;

        protected override void DrawControl()
        {
            if (DrawImage && Library != null)
                Library.Draw(DrawIndex, new Rectangle(Point.Empty, Size), DisplayLocation, GrayScale ? Color.Gray : Color.White, false);
        }
    }

    /// <summary>
    /// A background of the given size, cut from a Prguse box image. It takes no mouse.
    /// </summary>
    public sealed class MirGeneratedBox : MirImageControl
    {
        public MirGeneratedBox(int index, Size size)
        {
            Library = Libraries.Prguse;
            Index = index;
            Size = size;
            NotControl = true;
        }
    }
}
