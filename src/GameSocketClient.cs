/*
 * TCP client that connects during construction and then receives in a loop of asynchronous reads.
 * The constructor registers itself with ServerSender, resolves the host's first IPv4 address,
 * starts a process and connects to port 20000 on that address. Each completed read passes group 5
 * packets to ServerCommands and starts the next read. The socket packet is kept in a static field,
 * so Send writes to the most recently opened connection.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using DilmunCommon.Net;

internal sealed class GameSocketClient : Transport {
    public AsyncCallback ReceiveCallback;
    private static SocketPacket socketPacket;
    private IPAddress address;

    public GameSocketClient() {
        ServerSender.SetClient(this);
        ReceiveCallback = OnReceive;
        address = GetLocalAddress();
        // The process target comes from StringDecoder; the connection attempt follows at once,
        // without waiting on that process.
        Process.Start(StringDecoder.LookupString(-1118856132));
        Connect();
    }

    private void Connect() {
        Socket socket = new Socket(AddressFamily.InterNetwork,
            SocketType.Stream, ProtocolType.Tcp);
        socketPacket = new SocketPacket(socket, 0);
        var endPoint = new IPEndPoint(address, 20000);
        try {
            socket.Connect(endPoint);
        } catch (SocketException) {
            // Closing before rethrowing means a failed connect leaves no open socket, and the
            // constructor fails with the same exception.
            socket.Close();
            throw;
        }

        if (socket.Connected) {
            WaitForData(socketPacket);
        }
    }

    private void WaitForData(SocketPacket packet) {
        packet.Socket.BeginReceive(packet.ReceiveDataBuffer, 0,
            packet.ReceiveDataBuffer.Length,
            SocketFlags.None, ReceiveCallback, packet);
    }

    public void OnReceive(IAsyncResult asyncResult) {
        try {
            var packet = (SocketPacket) asyncResult.AsyncState;
            var receivedSize = packet.Socket.EndReceive(asyncResult);

            if (receivedSize > 0) {
                // Byte 3 holds the group and byte 4 the command; packets of any other group are
                // dropped, but the next read is still started.
                var group = packet.ReceiveDataBuffer[3];
                var command = packet.ReceiveDataBuffer[4];

                if (group == 5) {
                    ServerCommands.DispatchPacket(packet, command, receivedSize);
                }
            }

            // Re-arms the receive so the loop keeps running; zero bytes means the server closed
            // the connection, which ends it, as a disposed or failed socket does by the catches
            // below.
            if (receivedSize > 0) {
                WaitForData(packet);
            }
        } catch (ObjectDisposedException) {
        } catch (SocketException) {
        }
    }

    public void Send(byte[] packet) {
        socketPacket.Socket.BeginSend(packet, 0, packet.Length, SocketFlags.None,
            OnSend, socketPacket);
    }

    private void OnSend(IAsyncResult asyncResult) {
        try {
            var bytesSent = ((SocketPacket) asyncResult.AsyncState)
                .Socket.EndSend(asyncResult);
            Console.WriteLine(StringDecoder.LookupString(-1118856175),
                bytesSent);
        } catch (Exception exception) {
            Console.WriteLine(exception.ToString());
        }
    }

    /// <summary>
    /// Takes the first IPv4 entry in the order DNS returns them, and throws when the host has none.
    /// </summary>
    private static IPAddress GetLocalAddress() {
        foreach (var localAddress in Dns.GetHostAddresses(Dns.GetHostName())) {
            if (localAddress.AddressFamily == AddressFamily.InterNetwork) {
                return localAddress;
            }
        }

        throw new Exception();
    }
}
