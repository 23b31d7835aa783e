public sealed partial class WorldObject
{
    /// <summary>
    /// Where a part starts or ends: read as a 16-bit value from a section file. The emitter's
    /// names are the same kinds: START is the bone start (Body), TARGET_POINT the target.
    /// </summary>
    public enum PartKind
    {
        None,
        Body,
        Effect,
        Material,
        Linked,
        Targeted,
        START = Body,
        TARGET_POINT = Targeted,
        MIDDLE_POINT
    }

    /// <summary>
    /// How a part is drawn and moved: read as a 16-bit value from a section file. DISPERSE is the
    /// emitter's name for Chain, the part that travels along its plan.
    /// </summary>
    public enum PartShape
    {
        Normal,
        Billboard,
        Chain,
        LINE,
        DISPERSE = Chain
    }
}
