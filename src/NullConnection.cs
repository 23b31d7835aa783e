/*
 * Transport whose Send accepts any packet and transmits nothing.
 */
using DilmunCommon.Net;

internal sealed class NullConnection : Transport {
    public NullConnection() {
    }

    public void Send(byte[] packet) {
    }
}
