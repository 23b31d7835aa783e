public sealed partial class CursorState {
    public readonly ItemTooltip Unit;

    /// <summary>
    ///     The ID.
    /// </summary>
    public readonly long id;

    public System.Drawing.Rectangle bounds;

    public System.Drawing.Point position;

    public bool isHovered;

    public bool isSelected;

    public PlacementMode kind;

    public bool isVisible = true;

    /// <exception cref="System.ArgumentNullException">
    ///     Thrown when <paramref name="mob" /> is null
    ///     .
    /// </exception>
    public CursorState(ItemTooltip mob) {
        if (mob == null) {
            throw new System.ArgumentNullException();
        }

        this.Unit = mob;

        // Without a footprint the bounds stay empty; otherwise each footprint cell is 32 pixels,
        // so 2 by 3 cells gives 64 by 96.
        if (mob.Source.Behavior != null) {
            this.bounds = new System.Drawing.Rectangle(0, 0,
                mob.Source.Behavior.CellSize.Width * 32,
                mob.Source.Behavior.CellSize.Height * 32);
        }
    }
}
