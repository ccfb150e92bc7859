// Stand-in for the Direct3D renderer, which does not exist on these machines: DXManager draws with
// System.Drawing onto the Graphics it is given, the main window's back buffer, tinting each texture by a colour.
using System.Drawing;
using System.Drawing.Imaging;
using SlimDX;

namespace Client.MirGraphics
{
    public static class DXManager
    {
        public static Graphics Graphics;
        public static readonly Bitmap RadarTexture = CreateTexture(2, 2, Color.White);

        public static Bitmap CreateTexture(int width, int height, Color colour)
        {
            Bitmap texture = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(texture))
                g.Clear(colour);
            return texture;
        }

        /// <summary>
        /// Draws the source part of the texture (all of it when null) at the position. White draws as is;
        /// any other colour multiplies each channel.
        /// </summary>
        public static void Draw(Bitmap texture, Rectangle? source, Vector3 position, Color colour)
        {
            Rectangle src = source ?? new Rectangle(Point.Empty, texture.Size);
            using (ImageAttributes attributes = new ImageAttributes())
            {
                attributes.SetColorMatrix(new ColorMatrix
                {
                    Matrix00 = colour.R / 255F,
                    Matrix11 = colour.G / 255F,
                    Matrix22 = colour.B / 255F,
                    Matrix33 = colour.A / 255F
                });
                Graphics.DrawImage(texture, new Rectangle((int)position.X, (int)position.Y, src.Width, src.Height),
                    src.X, src.Y, src.Width, src.Height, GraphicsUnit.Pixel, attributes);
            }
        }
    }
}
