public sealed partial class CursorState {
    /// <summary>
    ///     Where a piece lies. Layer1 to Layer3 are the three grid pages of the placement panel
    ///     (Floor, Wall and Ceiling), which with Unplaced belong to that panel; None is the kind of
    ///     an equipped piece and, as a page, the first one. Placed pieces lie in the storage grid.
    ///     Stored as int.
    /// </summary>
    public enum PlacementMode {
        Floor = 0,
        Layer1 = Floor,
        None = Floor,
        Wall = 1,
        Layer2 = Wall,
        Ceiling = 2,
        Layer3 = Ceiling,
        Unplaced = 3,
        Storage = 4,
        Placed = Storage,
        Shop = 5,
    }
}
