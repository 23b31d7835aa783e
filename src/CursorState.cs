public sealed partial class CursorState {
    public readonly ItemTooltip Unit;

    /// <summary>
    ///     The ID.
    /// </summary>
    public readonly long id;

    public System.Drawing.Rectangle bounds;

    public System.Drawing.Point position;

    public bool isEquipped;

    public bool isSelected;

    public PlacementMode kind;

    public bool isVisible = true;

    /// <exception cref="System.ArgumentNullException">
    ///     Thrown when <paramref name="item" /> is null
    ///     .
    /// </exception>
    public CursorState(ItemTooltip item) {
        // A null item is refused before any field is set, so Unit is never null after
        // construction.
        if (item == null) {
            throw new System.ArgumentNullException();
        }

        this.Unit = item;

        // Without a sprite, bounds stays an empty rectangle at the origin; with one, each cell is
        // 32 pixels, so a 2 by 3 cell sprite gives 64 by 96.
        if (item.Source.Sprite != null) {
            this.bounds = new System.Drawing.Rectangle(0, 0,
                item.Source.Sprite.CellSize.Width * 32,
                item.Source.Sprite.CellSize.Height * 32);
        }
    }
}
