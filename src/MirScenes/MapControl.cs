using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Client.MirControls;
using Client.MirGraphics;
using Client.MirNetwork;
using Client.MirObjects;
using C = ClientPackets;

namespace Client.MirScenes
{
    /// <summary>
    /// The map the server named. It fills the window and draws each object's name at its cell, the user's
    /// cell in the middle; a right click on another player asks the server to inspect it.
    /// </summary>
    public sealed class MapControl : MirControl
    {
        public const int CellWidth = 48, CellHeight = 32;
        public static List<MapObject> Objects = new List<MapObject>();

        public string Title;
        public int Width, Height, MiniMap;
        /// <summary>
        /// A blank placeholder, drawn in place of a map that has no MiniMap image.
        /// </summary>
        public Bitmap MiniMapTexture = DXManager.CreateTexture(140, 110, Color.DarkOliveGreen);
        private readonly Font _font = new Font(Settings.FontName, 8F);

        public MapControl()
        {
            Size = new Size(Settings.ScreenWidth, Settings.ScreenHeight);
        }

        private Point CellOrigin => new Point(Size.Width / 2 - CellWidth / 2 - MapObject.User.CurrentLocation.X * CellWidth,
                                              Size.Height / 2 - CellHeight / 2 - MapObject.User.CurrentLocation.Y * CellHeight);

        protected override void DrawControl()
        {
            DXManager.Graphics.Clear(Color.Black);
            if (MapObject.User == null) return;

            Point origin = CellOrigin;
            foreach (MapObject o in Objects)
                TextRenderer.DrawText(DXManager.Graphics, o.Name, _font, new Point(origin.X + o.CurrentLocation.X * CellWidth, origin.Y + o.CurrentLocation.Y * CellHeight),
                    o.Dead ? Color.Gray : Color.White);
        }

        public override void OnClick(MouseEventArgs e)
        {
            base.OnClick(e);
            if (e.Button != MouseButtons.Right || MapObject.User == null) return;

            Point origin = CellOrigin;
            Point cell = new Point((e.X - origin.X) / CellWidth, (e.Y - origin.Y) / CellHeight);
            MapObject target = Objects.Find(o => o.CurrentLocation == cell && o is PlayerObject && o != MapObject.User);
            if (target != null)
                Network.Enqueue(new C.Inspect { ObjectID = target.ObjectID });
        }
    }
}
