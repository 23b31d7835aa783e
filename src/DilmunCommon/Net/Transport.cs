namespace DilmunCommon.Net {
    /// <summary>
    /// A connection that packets are sent through. GameSocketClient sends over its socket,
    /// NullConnection discards; callers hold either through this type.
    /// </summary>
    public interface Transport {
        void Send(byte[] packet);
    }
}
