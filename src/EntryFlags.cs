/// <summary>
/// Which of a piece's two meshes (first, second) are present.
/// </summary>
[System.Flags]
public enum EntryFlags
{
    ccl = 1,
    ccm = 2,
    Both = ccl | ccm
}
