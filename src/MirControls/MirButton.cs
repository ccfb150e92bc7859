/*
 * A clickable image whose picture follows its state, with an optional caption drawn over it.
 */
using System.Drawing;
using System.Windows.Forms;
using Client.MirGraphics;
using Client.MirSounds;

namespace Client.MirControls
{
    public class MirButton : MirImageControl
    {
        public int HoverIndex = -1, PressedIndex = -1, DisabledIndex = -1;
        public SoundList Sound;
        public string Text;
        public bool CenterText;
        private readonly Font _font = new Font(Settings.FontName, 8F);

        /// <summary>
        /// Disabled beats pressed, and pressed beats hover. An alternate index left at -1 falls
        /// through to the next check, ending at Index.
        /// </summary>
        protected override int DrawIndex =>
            !Enabled && DisabledIndex >= 0 ? DisabledIndex
            : ActiveControl == this && PressedIndex >= 0 ? PressedIndex
            : MouseControl == this && HoverIndex >= 0 ? HoverIndex
            : Index;

        protected override void DrawControl()
        {
            base.DrawControl();
            if (string.IsNullOrEmpty(Text)) return;
            TextFormatFlags format = CenterText ? TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter : TextFormatFlags.VerticalCenter;
            // The caption fills the button's rectangle and turns grey while the button is
            // disabled.
            TextRenderer.DrawText(DXManager.Graphics, Text, _font, new Rectangle(DisplayLocation, Size), Enabled ? ForeColour : Color.Gray, format);
        }
    }
}
