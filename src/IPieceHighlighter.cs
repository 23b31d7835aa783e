using System.Drawing;

/// <summary>
/// A panel whose pieces can be hovered: finds the pieces under a point and places their label.
/// Registered with HudScreen.ForwardPointerInput; every implementer is also a ViewportScreen.
/// </summary>
public interface IPieceHighlighter
{
    Point TransformToAbsoluteMousePos(Point mousePos);

    /// <summary>
    /// Writes the pieces under the point into found (at least found[0]) and returns their count.
    /// </summary>
    int FindPiecesAt(Point point, CursorState[] found);

    /// <summary>
    /// Label position in clip space for the piece, from the map's pixel sizes.
    /// </summary>
    MouseSelectionHandler.LabelLayout GetLabelLayout(CursorState piece, float pixelSizeX, float pixelSizeY);
}
