using System.Drawing;
using System.Windows.Forms;
using Client.MirGraphics;
using Client.MirNetwork;
using Client.MirScenes;

namespace Client
{
    /// <summary>
    /// The game window: it builds the scene, connects, and each frame processes the network and the scene and
    /// repaints. Mouse and keys go to the scene.
    /// </summary>
    public sealed class CMain : Form
    {
        public CMain()
        {
            Text = "Client";
            ClientSize = new Size(Settings.ScreenWidth, Settings.ScreenHeight);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            DoubleBuffered = true;

            new GameScene();
            Network.Connect();

            Timer timer = new Timer { Interval = 30 };
            timer.Tick += (o, e) =>
            {
                Network.Process();
                GameScene.Scene.Process();
                Invalidate();
            };
            timer.Start();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            DXManager.Graphics = e.Graphics;
            GameScene.Scene.Draw();
        }

        protected override void OnMouseDown(MouseEventArgs e) => GameScene.Scene.MouseDown(e);
        protected override void OnMouseMove(MouseEventArgs e) => GameScene.Scene.MouseMove(e);
        protected override void OnMouseUp(MouseEventArgs e) => GameScene.Scene.MouseUp(e);
        protected override void OnKeyDown(KeyEventArgs e) => GameScene.Scene.KeyDown(e);
    }
}
