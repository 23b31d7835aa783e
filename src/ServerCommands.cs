/*
 * Static handlers for server traffic: DispatchPacket routes incoming commands, and SendPing writes
 * a five-byte, header-only packet through CursorSet's connection.
 */
using System;
using DilmunCommon;
using DilmunCommon.Net;

internal sealed class ServerCommands {
    private static GameSocketClient client;
    public ServerCommands() {
    }
    public static void DispatchPacket(SocketPacket packet, int command,
        int receivedSize) {
        // Only command 1 is handled, by resetting the placement panel; any other command throws.
        if (command == 1) {
            SendRefresh(packet, receivedSize);
        } else {
            throw new Exception();
        }
    }
    public static void SendPing() {
        byte[] packet = new byte[5];
        TelegraphBase.WriteHeaderData(packet, 5, 0);
        CursorSet.GetInstance().Connection.Send(packet);
    }
    public static void SendRefresh(SocketPacket packet, int receivedSize) {
        ((PlacementScreen) AppContext.Panels[PanelId.Placement]).Reset();
    }
}
