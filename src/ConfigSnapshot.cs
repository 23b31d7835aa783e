public sealed partial class ConfigSnapshot
{
    /// <summary>
    /// These readonly copies are fixed when the constructor runs.
    /// </summary>
    public readonly ConfigFormat Format;
    public readonly int Width;
    public readonly int Height;
    public readonly int Depth;
    public readonly int MipLevels;
    public readonly int Flags;
    public readonly int Usage;
    public readonly int Stride;
    public readonly int Offset;
    public readonly int Count;
    public readonly int Capacity;
    public readonly int Priority;
    public readonly int Timeout;
    public readonly int Version;
    /// <summary>
    /// Label is the only field that can change after construction. The builder does not supply it,
    /// so it starts empty and must be set separately.
    /// </summary>
    public string Label = string.Empty;

    /// <summary>
    /// Copies every builder field except Label. The ints are copied by value, so later edits to the
    /// builder never reach this snapshot.
    /// </summary>
    public ConfigSnapshot(ConfigBuilder builder)
    {
        Format = builder.Format;
        Width = builder.Width;
        Height = builder.Height;
        Depth = builder.Depth;
        MipLevels = builder.MipLevels;
        Flags = builder.Flags;
        Usage = builder.Usage;
        Stride = builder.Stride;
        Offset = builder.Offset;
        Count = builder.Count;
        Capacity = builder.Capacity;
        Priority = builder.Priority;
        Timeout = builder.Timeout;
        Version = builder.Version;
    }

    public sealed partial class ConfigBuilder
    {
        /// <summary>
        /// The mutable twin of the snapshot's fields. Fill these in, then pass the builder to the
        /// ConfigSnapshot constructor to freeze the values.
        /// </summary>
        public ConfigFormat Format;
        public int Width;
        public int Height;
        public int Depth;
        public int MipLevels;
        public int Flags;
        public int Usage;
        public int Stride;
        public int Offset;
        public int Count;
        public int Capacity;
        public int Priority;
        public int Timeout;
        public int Version;
    }
}
