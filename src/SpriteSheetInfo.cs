/*
 * Immutable sprite-sheet layout: how many columns and rows it has, and the size of each cell.
 */
using System.Drawing;

public sealed class SpriteSheetInfo
{
    public readonly int Columns;
    public readonly int Rows;
    public readonly Size CellSize;

    public SpriteSheetInfo(int columns, int rows, Size cellSize)
    {
        Columns = columns;
        Rows = rows;
        CellSize = cellSize;
    }
}
