public sealed partial class WorldObject
{
    /// <summary>
    /// Where a part starts or ends: read as a 16-bit value from a section file.
    /// </summary>
    public enum PartKind
    {
        None,
        Body,
        Effect,
        Material,
        Linked,
        Targeted,
        START,
        TARGET_POINT,
        MIDDLE_POINT
    }

    /// <summary>
    /// How a part is drawn and moved: read as a 16-bit value from a section file.
    /// </summary>
    public enum PartShape
    {
        Normal,
        Billboard,
        Chain,
        LINE,
        DISPERSE
    }
}
