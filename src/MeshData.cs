/*
 * Holds one mesh's vertex arrays, submesh groups, bone weights, inverse bone matrices and an
 * int-to-list hierarchy. Callers fill the public arrays and set the bone matrix array before
 * calling UpdateTransform, which rebuilds one bone's matrices.
 */
using System.Collections.Generic;
using OpenTK;

public sealed class MeshData
{
    public MeshGroup[] Submeshes;

    private int size;

    public Vector3[] Positions;
    public Vector3[] Normals;
    public Vector2[] TexCoords; // texture coordinates
    public Vector3[] Translations;  // active translation
    public Matrix4[] Transforms;  // active translation
    private Matrix4[] boneMatrices;
    public int[] Indices;
    public int[] BoneIndices;
    public float[] BoneWeights;
    public Vector3 Origin;
    public float[] Distances;
    /// <summary>
    /// Starts empty; the map from each int key to its list of ints is filled by callers.
    /// </summary>
    public Dictionary<int, List<int>> Hierarchy = new Dictionary<int, List<int>>();

    /// <summary>
    /// Only records the size; no arrays are allocated here.
    /// </summary>
    public MeshData(int size)
    {
        SetSize(size);
    }

    public int GetSize()
    {
        return size;
    }

    public void SetSize(int newSize)
    {
        size = newSize;
    }

    public Matrix4[] GetBoneMatrices()
    {
        return boneMatrices;
    }

    public void SetBoneMatrices(Matrix4[] mats)
    {
        boneMatrices = mats;
    }

    /// <summary>
    /// Writes the translation matrix for entry i and stores its inverse as bone matrix i.
    /// Translation (1,2,3) yields an inverse that moves by (-1,-2,-3). Translations, Transforms and
    /// the bone matrix array all need at least i+1 entries.
    /// </summary>
    public void UpdateTransform(int i)
    {
        Matrix4.CreateTranslation(ref Translations[i], out Transforms[i]);
        Matrix4.Invert(ref Transforms[i], out GetBoneMatrices()[i]);
    }

    public override string ToString()
    {
        // Formats using the vertex count from Positions.Length, so Positions must be set first.
        return string.Format(StringDecoder.LookupString(-1118840498), Positions.Length.ToString());
    }
}
