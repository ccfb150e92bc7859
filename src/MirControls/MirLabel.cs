/*
 * Draws a text label through DXManager's graphics, optionally sizing it to its text and ringing it
 * with an outline made of four shifted copies drawn before the main text.
 */
using System.Drawing;
using System.Windows.Forms;
using Client.MirGraphics;

namespace Client.MirControls
{
    public class MirLabel : MirControl
    {
        public string Text = string.Empty;
        public Font Font = new Font(Settings.FontName, 8F);
        public TextFormatFlags DrawFormat;
        public bool AutoSize, OutLine;
        public Color OutLineColour = Color.Black;

        /// <summary>
        /// With AutoSize, the measured size of the text.
        /// </summary>
        public override Size Size
        {
            // The size is measured on every read, so the rectangle in DrawControl follows changes
            // to Text and Font; null Text measures as empty.
            get { return AutoSize ? TextRenderer.MeasureText(Text ?? string.Empty, Font) : base.Size; }
            set { base.Size = value; }
        }

        protected override void DrawControl()
        {
            Rectangle bounds = new Rectangle(DisplayLocation, Size);
            if (OutLine)
                for (int i = 0; i < 4; i++)
                {
                    Rectangle shifted = bounds;
                    // For i = 0 to 3 the offsets are (-1,0), (1,0), (0,-1) and (0,1), giving
                    // one-pixel copies to the left, right, above and below.
                    shifted.Offset(i < 2 ? i * 2 - 1 : 0, i < 2 ? 0 : i * 2 - 5);
                    TextRenderer.DrawText(DXManager.Graphics, Text, Font, shifted, OutLineColour, DrawFormat);
                }
            TextRenderer.DrawText(DXManager.Graphics, Text, Font, bounds, ForeColour, DrawFormat);
        }
    }
}
