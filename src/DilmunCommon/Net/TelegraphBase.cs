namespace DilmunCommon.Net {
    /// <summary>
    /// Every packet starts with a five-byte header: bytes 0-2 hold the whole packet's length
    /// (little-endian), byte 3 the command group and byte 4 the command within that group. The
    /// payload follows from byte 5.
    /// </summary>
    public class TelegraphBase {
        public static void WriteHeaderData(byte[] packet, byte group, byte command) {
            int length = packet.Length;
            packet[0] = (byte) length;
            packet[1] = (byte) (length >> 8);
            packet[2] = (byte) (length >> 16);
            packet[3] = group;
            packet[4] = command;
        }
    }
}
