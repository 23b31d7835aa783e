using System.Drawing;

/// <summary>
/// A panel that pieces can be dropped on, picked up from and moved within (see
/// MouseSelectionHandler). Points are in the panel's own units (TransformToAbsoluteMousePos).
/// </summary>
public interface ActionTarget
{
    /// <summary>
    /// The grid area in panel units; placements snap to its 32-pixel cells.
    /// </summary>
    Rectangle GetGridBounds();

    Point TransformToAbsoluteMousePos(Point mousePos);

    /// <summary>
    /// Drops the held piece onto the one piece it overlaps. Returns true when the drag goes on
    /// with the other piece, false when nothing moved.
    /// </summary>
    bool TrySwap(Point point, Point cursor, CursorState held, CursorState target);

    /// <summary>
    /// Drops the held piece at the point; false when it does not fit there.
    /// </summary>
    bool TryPlace(Point point, CursorState held);

    /// <summary>
    /// Writes the pieces other than the held one that the area overlaps into found and returns
    /// their count.
    /// </summary>
    int FindOverlaps(Point point, CursorState held, Rectangle area, CursorState[] found);

    bool CanPlace(Point point, CursorState held, Rectangle area, int overlapCount);

    /// <summary>
    /// Lets the piece be picked up (an equipped piece is unequipped first); false keeps it.
    /// </summary>
    bool ReleasePiece(CursorState piece);

    /// <summary>
    /// Takes the piece out of the panel for good.
    /// </summary>
    void RemovePiece(CursorState piece);
}
