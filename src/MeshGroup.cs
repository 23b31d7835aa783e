/// <summary>
/// One submesh of a model: its triangles (three vertex indices each), render flags and texture.
/// </summary>
public sealed class MeshGroup
{
    private int[][] faces;
    private MeshFlags flags;
    private int textureId;

    public int[][] GetFaces()
    {
        return faces;
    }

    public void SetFaces(int[][] value)
    {
        faces = value;
    }

    public MeshFlags GetFlags()
    {
        return flags;
    }

    public void SetFlags(MeshFlags value)
    {
        flags = value;
    }

    public int GetTextureId()
    {
        return textureId;
    }

    public void SetTextureId(int value)
    {
        textureId = value;
    }
}
