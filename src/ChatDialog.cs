/*
 * Shows a rolling window of the newest chat lines, one per line, in a single label over a box
 * anchored to the bottom left of the screen.
 */
using System.Collections.Generic;
using System.Drawing;
using Client.MirControls;

namespace Client.MirScenes.Dialogs
{
    /// <summary>
    /// The last lines of chat, at the bottom left.
    /// </summary>
    public sealed class ChatDialog : MirImageControl
    {
        private const int LineCount = 6;
        private readonly List<string> _lines = new List<string>();
        private readonly MirLabel _label;

        public ChatDialog()
        {
            DrawImage = false;
            AutoSize = false;
            Size = new Size(360, 100);
            Location = new Point(0, Settings.ScreenHeight - Size.Height);
            NotControl = true;

            new MirGeneratedBox(142, Size) { Parent = this };
            _label = new MirLabel { Parent = this, NotControl = true, Location = new Point(6, 4), Size = new Size(350, 92) };
        }

        public void ReceiveChat(string text, ChatType type)
        {
            _lines.Add(text);
            // Each line added removes at most one, so the list never holds more than LineCount
            // lines; the seventh line pushes out the first.
            if (_lines.Count > LineCount) _lines.RemoveAt(0);
            _label.Text = string.Join("\n", _lines);
        }
    }
}
