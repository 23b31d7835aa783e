using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using DilmunCommon.Net;
using Xunit;

namespace AlreLia.Tests
{
    // GameSocketClient's constructor starts a process named by a hidden string
    // (GameSocketClient.cs:18), so the client here is made without it and given a socket connected,
    // as Connect would have done, to a test server on loopback.
    public class NetworkTests : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly Socket server;
        private readonly GameSocketClient client;

        public NetworkTests()
        {
            listener.Start();
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socket.Connect((IPEndPoint)listener.LocalEndpoint);
            server = listener.AcceptSocket();
            server.ReceiveTimeout = 5000;
            client = (GameSocketClient)FormatterServices.GetUninitializedObject(typeof(GameSocketClient));
            typeof(GameSocketClient).GetField("socketPacket", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new SocketPacket(socket, 0));
        }

        public void Dispose()
        {
            server.Close();
            listener.Stop();
        }

        private byte[] Receive(int count)
        {
            var bytes = new byte[count];
            for (int read = 0; read < count; )
            {
                int n = server.Receive(bytes, read, count - read, SocketFlags.None);
                Assert.True(n > 0);
                read += n;
            }
            return bytes;
        }

        [Fact]
        public void SendChatSendsTheNameAsUtf16AfterTheHeaderAndDropsNamesOver16Characters()
        {
            ServerSender.SetClient(client);
            string name = "Ärzte-Gilde 0016";

            ServerSender.SendChat(name + "!");
            ServerSender.SendChat(name);

            byte[] packet = Receive(37);
            Assert.Equal(new byte[] { 37, 0, 0, 1, 5 }, packet.Take(5).ToArray());
            Assert.Equal(name, Encoding.Unicode.GetString(packet, 5, 32));
        }

        [Fact]
        public void TheReceiveLoopEndsWhenTheServerClosesTheConnection()
        {
            var packet = (SocketPacket)typeof(GameSocketClient).GetField("socketPacket", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            int receives = 0;
            client.ReceiveCallback = result => { Interlocked.Increment(ref receives); client.OnReceive(result); };
            typeof(GameSocketClient).GetMethod("WaitForData", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(client, new object[] { packet });

            server.Shutdown(SocketShutdown.Both);
            Thread.Sleep(500);
            packet.Socket.Close();

            Assert.Equal(1, receives);
        }
    }
}
