using System.Drawing;
using Client.MirControls;
using Client.MirGraphics;

namespace Client.MirScenes.Dialogs
{
    /// <summary>
    /// The whole MiniMap image of the current map, in the middle of the screen.
    /// </summary>
    public sealed class BigMapDialog : MirImageControl
    {
        public BigMapDialog()
        {
            Library = Libraries.MiniMap;
            NotControl = true;
            BeforeDraw += (o, e) =>
            {
                Index = GameScene.Scene.MapControl.MiniMap;
                Location = new Point((Settings.ScreenWidth - Size.Width) / 2, (Settings.ScreenHeight - Size.Height) / 2);
            };
        }

        public void Toggle()
        {
            Visible = !Visible;
        }
    }
}
