/// <summary>
/// Which of a piece's two meshes (first, second) are present.
/// </summary>
[System.Flags]
public enum EntryFlags
{
    First = 1,
    Second = 2,
    Both = First | Second
}
