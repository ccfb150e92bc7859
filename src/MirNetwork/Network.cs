using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Client.MirScenes;

namespace Client.MirNetwork
{
    public static class Network
    {
        private static TcpClient _client;
        private static readonly ConcurrentQueue<Packet> ReceiveList = new ConcurrentQueue<Packet>();

        /// <summary>
        /// Connects to the server the settings name; a thread then queues each packet it sends until the
        /// connection ends.
        /// </summary>
        public static void Connect()
        {
            _client = new TcpClient();
            _client.Connect(Settings.IPAddress, Settings.Port);
            NetworkStream stream = _client.GetStream();
            new Thread(() =>
            {
                try
                {
                    while (true) ReceiveList.Enqueue(Packet.Read(stream));
                }
                catch (IOException)
                {
                }
            }) { IsBackground = true }.Start();
        }

        public static void Enqueue(Packet p)
        {
            if (_client != null && _client.Connected)
                Packet.Write(_client.GetStream(), p);
        }

        /// <summary>
        /// Hands every packet received since the last frame to the scene.
        /// </summary>
        public static void Process()
        {
            while (ReceiveList.TryDequeue(out Packet p))
                GameScene.Scene.ProcessPacket(p);
        }
    }
}
