using System.Net.Sockets;

namespace DilmunCommon.Net {
    /// <summary>
    /// The state handed through an asynchronous receive: the socket and the buffer the received
    /// bytes land in.
    /// </summary>
    public class SocketPacket {
        public Socket Socket;
        public int ClientNumber;
        public byte[] ReceiveDataBuffer = new byte[1024];

        public SocketPacket(Socket socket, int clientNumber) {
            Socket = socket;
            ClientNumber = clientNumber;
        }
    }
}
