public sealed partial class ConfigSnapshot
{
    /// <summary>
    /// Which values a mesh-part record carries, one bit each: the record's second byte gives bits
    /// 0-7, its first byte bits 8-15 and a third byte of 2 bit 16 (MeshPartTableLoader).
    /// </summary>
    [System.Flags]
    public enum ConfigFormat
    {
        None = 0
    }

    public sealed partial class ConfigBuilder
    {
        /// <summary>
        /// The empty builder: no format bits and every value zero.
        /// </summary>
        public static readonly ConfigBuilder Empty = new ConfigBuilder();

        /// <summary>
        /// Marks the format bit as present and stores the value in the field of that bit, the
        /// fields taken in declaration order from bit 0; bits past the last field are only marked.
        /// </summary>
        public void Set(ConfigFormat format, int value)
        {
            Format |= format;
            switch ((int)format)
            {
                case 1: Width = value; break;
                case 2: Height = value; break;
                case 4: Depth = value; break;
                case 8: MipLevels = value; break;
                case 16: Flags = value; break;
                case 32: Usage = value; break;
                case 64: Stride = value; break;
                case 128: Offset = value; break;
                case 256: Count = value; break;
                case 512: Capacity = value; break;
                case 1024: Priority = value; break;
                case 2048: Timeout = value; break;
                case 4096: Version = value; break;
            }
        }
    }
}
