/*
 * Holds the client that GameSocketClient's constructor registers and sends chat packets through
 * it, so SetClient must run before SendChat.
 */
using System.Text;
using DilmunCommon.Net;

internal static class ServerSender {
    private static GameSocketClient client;

    public static void SetClient(GameSocketClient socketClient) {
        client = socketClient;
    }
    public static void SendChat(string name) {
        if (name.Length > 16) {
            return;
        }

        // Names over 16 characters are dropped; "abc" gives 5 header bytes plus 6 UTF-16 bytes, 11
        // in all.
        var packet = new byte[5 + 2 * name.Length];
        TelegraphBase.WriteHeaderData(packet, 1, 5);
        Encoding.Unicode.GetBytes(name, 0, name.Length, packet, 5);
        client.Send(packet);
    }
}
