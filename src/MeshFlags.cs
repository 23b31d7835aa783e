/// <summary>
/// Render flags of a submesh, read as a 16-bit value from the model file.
/// </summary>
[System.Flags]
public enum MeshFlags
{
    None = 0,
    NoLighting = 1
}
