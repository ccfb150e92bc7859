using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Client;
using Client.MirControls;
using Client.MirGraphics;
using Client.MirNetwork;
using Client.MirScenes;
using NUnit.Framework;
using Server;
using C = ClientPackets;

namespace Tests
{
    /// <summary>
    /// Builds the scene as the program does, connected to a loopback listener that stands where the server
    /// would, and feeds it the shipped world's first packets over that connection.
    /// </summary>
    public abstract class SceneTest
    {
        protected World World;
        private TcpListener _listener;
        private TcpClient _server;

        protected GameScene Scene => GameScene.Scene;

        [SetUp]
        public void StartScene()
        {
            _listener = new TcpListener(IPAddress.Loopback, 0);
            _listener.Start();
            Settings.Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            GameScene.User = null;
            new GameScene();
            Network.Connect();
            _server = _listener.AcceptTcpClient();
            _server.ReceiveTimeout = 5000;

            World = World.Load(Path.Combine(TestContext.CurrentContext.TestDirectory, "World.xml"));
            Packet.Write(_server.GetStream(), World.User);
            Packet.Write(_server.GetStream(), World.Map);
            for (DateTime end = DateTime.Now.AddSeconds(5); !MapControl.Objects.Contains(GameScene.User) && DateTime.Now < end; Thread.Sleep(10))
                Network.Process();
        }

        [TearDown]
        public void StopScene()
        {
            _server.Close();
            _listener.Stop();
        }

        /// <summary>
        /// Hands the scene a server packet as it comes off the wire.
        /// </summary>
        protected void Receive(Packet p)
        {
            MemoryStream wire = new MemoryStream();
            Packet.Write(wire, p);
            wire.Position = 0;
            Scene.ProcessPacket(Packet.Read(wire));
        }

        protected T Sent<T>() where T : Packet => (T)Packet.Read(_server.GetStream());

        /// <summary>
        /// A marker sent now must be the next packet the server reads.
        /// </summary>
        protected void AssertNothingSent()
        {
            Network.Enqueue(new C.LeaveCastle());
            Assert.IsInstanceOf<C.LeaveCastle>(Packet.Read(_server.GetStream()));
        }

        /// <summary>
        /// Presses and releases the mouse at the point, as the window hands it to the scene.
        /// </summary>
        protected void Click(Point point, MouseButtons button = MouseButtons.Left)
        {
            MouseEventArgs e = new MouseEventArgs(button, 1, point.X, point.Y, 0);
            Scene.MouseDown(e);
            Scene.MouseUp(e);
        }

        protected void Click(MirControl control, MouseButtons button = MouseButtons.Left)
        {
            Click(new Point(control.DisplayLocation.X + control.Size.Width / 2, control.DisplayLocation.Y + control.Size.Height / 2), button);
        }

        /// <summary>
        /// Draws a frame, as the window does, onto a bitmap of the screen's size.
        /// </summary>
        protected Bitmap DrawScene()
        {
            Bitmap screen = new Bitmap(Settings.ScreenWidth, Settings.ScreenHeight);
            DXManager.Graphics = Graphics.FromImage(screen);
            Scene.Draw();
            return screen;
        }

        protected void Key(Keys key)
        {
            Scene.KeyDown(new KeyEventArgs(key));
        }
    }
}
