/*
 * Names the image libraries and loads their PNGs lazily, one Bitmap per index, each cached for the
 * life of the program. Drawing clips the requested section to the image and hands it to DXManager.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using SlimDX;

namespace Client.MirGraphics
{
    public static class Libraries
    {
        public static readonly MLibrary
            Prguse = new MLibrary("Prguse"),
            Prguse2 = new MLibrary("Prguse2"),
            MagIcon = new MLibrary("MagIcon"),
            Items = new MLibrary("Items"),
            MiniMap = new MLibrary("MiniMap");
    }

    /// <summary>
    /// An image library: image n is Data/Name/n.png beside the program, loaded on first use.
    /// </summary>
    public sealed class MLibrary
    {
        private readonly string _name;
        private readonly Dictionary<int, Bitmap> _images = new Dictionary<int, Bitmap>();

        public MLibrary(string name)
        {
            _name = name;
        }

        private Bitmap GetImage(int index)
        {
            // A missing file is cached as null too, so its path is checked only once and every
            // later draw of it does nothing.
            if (!_images.TryGetValue(index, out Bitmap image))
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", _name, index + ".png");
                _images[index] = image = File.Exists(path) ? new Bitmap(path) : null;
            }
            return image;
        }

        /// <summary>
        /// A missing image gives Size.Empty, which makes an auto-sized control zero by zero.
        /// </summary>
        public Size GetSize(int index) => GetImage(index)?.Size ?? Size.Empty;

        public void Draw(int index, Point point, Color colour, bool offset)
        {
            Draw(index, new Rectangle(Point.Empty, GetSize(index)), point, colour, offset);
        }

        /// <summary>
        /// Draws the section of the image that lies inside it. The images carry no offsets.
        /// </summary>
        public void Draw(int index, Rectangle section, Point point, Color colour, bool offset)
        {
            Bitmap image = GetImage(index);
            if (image == null) return;
            // A section larger than the image is clipped: asking for 376 × 104 from a 100 × 50
            // image draws 100 × 50.
            section.Intersect(new Rectangle(Point.Empty, image.Size));
            if (section.IsEmpty) return;
            DXManager.Draw(image, section, new Vector3(point.X, point.Y, 0F), colour);
        }
    }
}
