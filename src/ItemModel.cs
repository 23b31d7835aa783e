/*
 * Holds a mesh (vertices, normals, uvs, triangles and skinning arrays) together with child item
 * models whose vertex data are appended to it, the parts of those children, and lists of indices
 * keyed by integer. Most members are plain getters and setters over that state. RemoveEquipment
 * detaches one child: it treats the children's vertices as one block at the tail of the parent's
 * arrays, stored in child order, and cuts the removed child's slice out of vertices, skin
 * positions, uvs and triangles. It then trims the matching index list, shifts the surviving
 * child's indices down if the first child went, and calls UpdateWeaponRendering to rebuild flags
 * and toggle mirrored parts.
 */
using Fendavio;
using OpenTK;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

public sealed class ItemModel
{
    public bool IsSelectable;
    public bool IsEquipped;
    private bool enabled;
    private int depth;
    public bool IsVisible;
    /// <summary>
    /// Set only by SetPosition, which derives a 20 by 20 rectangle from the X and Z of the
    /// position.
    /// </summary>
    public RectangleF Bounds;
    private ItemState state;
    /// <summary>
    /// Rebuilt by UpdateWeaponRendering as the bitwise OR of every child's item type value.
    /// </summary>
    private ItemFlags flags;
    private EnumItemType itemType;
    private ItemVariant variant;
    public Vector3 Position;
    private float scale;
    private Vector3 offset;
    private Vector3 rotation;
    private Vector3 pivot;
    /// <summary>
    /// Must be assigned before SetScale is called, because the scale is forwarded to it.
    /// </summary>
    public GeometryUtil.Camera Renderer;
    private int baseIndex;
    private Vector3[] vertices;
    private Vector3[] normals;
    private Vector3[] tangents;
    private Vector3[] bindPoses;
    private Vector3[] skinPositions;
    private Vector3[] skinNormals;
    private Vector2[] uvs;
    private int[] triangles;
    private int[] secondaryTriangles;
    private List<int> slotIndices;
    private float[] weights;
    public Vector3 Origin;
    public string Name = string.Empty;
    public int Slot = -1;
    /// <summary>
    /// Holds the children's parts; RemoveEquipment removes a child's first part from here when it
    /// detaches that child.
    /// </summary>
    public List<ModelPart> Parts = new List<ModelPart>();
    public List<ItemModel> Children = new List<ItemModel>();
    /// <summary>
    /// RemoveEquipment looks up one list here by a key chosen from the item type and variant, and
    /// shifts or trims it by the removed vertex count; a missing key makes the indexer throw.
    /// </summary>
    public Dictionary<int, List<int>> PartIndexMap = new Dictionary<int, List<int>>();
    public Hashtable Metadata = new Hashtable();

    /// <summary>
    /// A new model starts with depth -1, disabled, and rotation (1, 1, 1); scale, offset and pivot
    /// keep their zero defaults.
    /// </summary>
    public ItemModel()
    {
        this.SetDepth(-1);
        this.SetEnabled(false);
        this.SetRotation(new Vector3(1.0f, 1.0f, 1.0f));
    }

    public bool IsEnabled()
    {
        return this.enabled;
    }

    public void SetEnabled(bool flag)
    {
        this.enabled = flag;
    }

    public int GetDepth()
    {
        return this.depth;
    }

    public void SetDepth(int depth)
    {
        this.depth = depth;
    }

    public ItemState GetState()
    {
        return this.state;
    }

    public void SetState(ItemState state)
    {
        this.state = state;
    }

    public ItemFlags GetFlags()
    {
        return this.flags;
    }

    public void SetFlags(ItemFlags flags)
    {
        this.flags = flags;
    }

    public EnumItemType GetItemType()
    {
        return this.itemType;
    }

    public void SetItemType(EnumItemType type)
    {
        this.itemType = type;
    }

    public ItemVariant GetVariant()
    {
        return this.variant;
    }

    public void SetVariant(ItemVariant variant)
    {
        this.variant = variant;
    }

    public Vector3 GetPosition()
    {
        return this.Position;
    }

    public void SetPosition(Vector3 pos)
    {
        this.Position = pos;
        // Example: a position of (300, y, 300) gives a rectangle at (10, 10) of size 20 by 20,
        // since 290 is taken from X and from Z.
        this.Bounds = new RectangleF(pos.X - 280.0f - 10.0f, pos.Z - 280.0f - 10.0f, 20.0f, 20.0f);
    }

    public float GetScale()
    {
        return this.scale;
    }

    public void SetScale(float scale)
    {
        this.scale = scale;
        this.Renderer.SetScale(scale);
    }

    public Vector3 GetOffset()
    {
        return this.offset;
    }

    public void SetOffset(Vector3 vec)
    {
        this.offset = vec;
    }

    public Vector3 GetRotation()
    {
        return this.rotation;
    }

    public void SetRotation(Vector3 vec)
    {
        this.rotation = vec;
    }

    public Vector3 GetPivot()
    {
        return this.pivot;
    }

    public void SetPivot(Vector3 vec)
    {
        this.pivot = vec;
    }

    public int GetBaseIndex()
    {
        return this.baseIndex;
    }

    public void SetBaseIndex(int index)
    {
        this.baseIndex = index;
    }

    public Vector3[] GetVertices()
    {
        return this.vertices;
    }

    public void SetVertices(Vector3[] vertices)
    {
        this.vertices = vertices;
    }

    public Vector3[] GetNormals()
    {
        return this.normals;
    }

    public void SetNormals(Vector3[] normals)
    {
        this.normals = normals;
    }

    public Vector3[] GetTangents()
    {
        return this.tangents;
    }

    public void SetTangents(Vector3[] tangents)
    {
        this.tangents = tangents;
    }

    public Vector3[] GetBindPoses()
    {
        return this.bindPoses;
    }

    public void SetBindPoses(Vector3[] bindPoses)
    {
        this.bindPoses = bindPoses;
    }

    public Vector3[] GetSkinPositions()
    {
        return this.skinPositions;
    }

    public void SetSkinPositions(Vector3[] positions)
    {
        this.skinPositions = positions;
    }

    public Vector3[] GetSkinNormals()
    {
        return this.skinNormals;
    }

    public void SetSkinNormals(Vector3[] normals)
    {
        this.skinNormals = normals;
    }

    public Vector2[] GetUvs()
    {
        return this.uvs;
    }

    public void SetUvs(Vector2[] uvs)
    {
        this.uvs = uvs;
    }

    public int[] GetTriangles()
    {
        return this.triangles;
    }

    public void SetTriangles(int[] indexes)
    {
        this.triangles = indexes;
    }

    public int[] GetSecondaryTriangles()
    {
        return this.secondaryTriangles;
    }

    public void SetSecondaryTriangles(int[] indexes)
    {
        this.secondaryTriangles = indexes;
    }

    public List<int> GetSlotIndices()
    {
        return this.slotIndices;
    }

    public void SetSlotIndices(List<int> indices)
    {
        this.slotIndices = indices;
    }

    public float[] GetWeights()
    {
        return this.weights;
    }

    public void SetWeights(float[] weights)
    {
        this.weights = weights;
    }

    /// <summary>
    /// Flags are reset to None first, so a removed child's type does not linger in the OR. Mirrored
    /// parts are then disabled when the state is Idle and enabled in any other state; parts that
    /// are not mirrored are left alone.
    /// </summary>
    private void UpdateWeaponRendering()
    {
        this.SetFlags(ItemFlags.None);
        foreach (ItemModel child in this.Children)
        {
            this.SetFlags((ItemFlags)((int)this.GetFlags() | (int)child.GetItemType()));
        }
        if (this.GetState() == ItemState.Idle)
        {
            foreach (ModelPart modelPart in this.Parts)
            {
                if (modelPart.GetMirrored())
                {
                    modelPart.SetEnabled(false);
                }
            }
            return;
        }
        foreach (ModelPart modelPart in this.Parts)
        {
            if (modelPart.GetMirrored())
            {
                modelPart.SetEnabled(true);
            }
        }
    }

    /// <summary>
    /// True as soon as any child is a spear or a glove; false when there are no children.
    /// </summary>
    private bool AreItemsSpearOrGlove()
    {
        foreach (ItemModel child in this.Children)
        {
            if (child.GetItemType() == EnumItemType.SPEAR || child.GetItemType() == EnumItemType.GLOVE)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True when any child is a shield; false when there are no children.
    /// </summary>
    private bool IsItemShield()
    {
        foreach (ItemModel child in this.Children)
        {
            if (child.GetItemType() == EnumItemType.SHIELD)
            {
                return true;
            }
        }
        return false;
    }

    public void RemoveEquipment(EnumItemType type)
    {
        int key;
        // The key picks which list in PartIndexMap is trimmed: gloves use one fixed key, shields
        // and every other type use a key that also depends on the variant.
        if (type == EnumItemType.GLOVE)
        {
            key = 16;
        }
        else if (type == EnumItemType.SHIELD)
        {
            if (this.GetVariant() == ItemVariant.Default)
            {
                key = 35;
            }
            else
            {
                key = 46;
            }
        }
        else if (this.GetVariant() == ItemVariant.Default)
        {
            key = 32;
        }
        else
        {
            key = 43;
        }
        // Any type other than SHIELD counts as a weapon here, so a GLOVE request removes the first
        // non-shield child whatever its exact type.
        bool removeWeapon = type != EnumItemType.SHIELD;
        int removedCount = 0;
        int sourceOffset = 0;
        int childVertexCount = 0;
        int removedIndex = 0;
        bool found = false;
        foreach (ItemModel child in this.Children)
        {
            // The total of all children's vertex counts marks where the children's block starts in
            // the parent arrays.
            childVertexCount += child.GetVertices().Length;
        }
        foreach (ItemModel child in this.Children)
        {
            if ((removeWeapon && child.GetItemType() != EnumItemType.SHIELD) || (!removeWeapon && child.GetItemType() == EnumItemType.SHIELD))
            {
                removedCount = child.GetVertices().Length;
                this.Parts.Remove(child.Parts[0]);
                found = true;
                break;
            }
            removedIndex++;
        }
        // Uses the count taken before the removal. When the first of two children goes, the second
        // child's slice is read from past the first one's vertices; otherwise the copy starts
        // right at the block.
        sourceOffset = ((removedIndex == 0 && this.Children.Count == 2) ? removedCount : 0);
        // With no matching child nothing has been changed yet, not even Parts, so returning here
        // leaves the model as it was.
        if (!found)
        {
            return;
        }
        this.Children.RemoveAt(removedIndex);
        int newLength = this.GetVertices().Length - removedCount;
        // Example: 100 vertices and children of 30 and 20 give start 50. Removing the first child
        // copies 20 entries from index 80 to 50, leaving 70. Removing the second copies 30 entries
        // from index 50, leaving 80.
        int start = this.GetVertices().Length - childVertexCount;
        Vector3[] newVertices = new Vector3[newLength];
        Array.Copy(this.GetVertices(), newVertices, start);
        Array.Copy(this.GetVertices(), start + sourceOffset, newVertices, start, childVertexCount - removedCount);
        this.SetVertices(newVertices);
        Vector3[] newSkinPositions = new Vector3[newLength];
        Array.Copy(this.GetSkinPositions(), newSkinPositions, start);
        Array.Copy(this.GetSkinPositions(), start + sourceOffset, newSkinPositions, start, childVertexCount - removedCount);
        this.SetSkinPositions(newSkinPositions);
        Vector2[] newUvs = new Vector2[newLength];
        Array.Copy(this.GetUvs(), newUvs, start);
        Array.Copy(this.GetUvs(), start + sourceOffset, newUvs, start, childVertexCount - removedCount);
        this.SetUvs(newUvs);
        // The triangle array is rebuilt with the same length and slice offsets as the vertex
        // array.
        int[] newTriangles = new int[newLength];
        Array.Copy(this.GetTriangles(), newTriangles, start);
        Array.Copy(this.GetTriangles(), start + sourceOffset, newTriangles, start, childVertexCount - removedCount);
        this.SetTriangles(newTriangles);
        int count = this.PartIndexMap[key].Count;
        // Drops the last removedCount entries of the list for this key.
        for (int i = count - 1; i >= count - removedCount; i--)
        {
            this.PartIndexMap[key].RemoveAt(i);
        }
        // Only when the first child was removed and one is left does the survivor's data move
        // down, so its indices must be lowered by the removed count. For example, 80 to 99 become
        // 50 to 69 when 30 vertices were cut.
        if (removedIndex == 0 && this.Children.Count > 0)
        {
            // The index grid has three columns, so Length / 3 is its row count and every cell is
            // shifted.
            for (int j = 0; j < this.Children[0].Parts[0].GetIndexGrid().Length / 3; j++)
            {
                for (int k = 0; k < 3; k++)
                {
                    this.Children[0].Parts[0].GetIndexGrid()[j, k] -= removedCount;
                }
            }
            // The key is chosen again for the surviving child's own type, since its list may
            // differ from the one trimmed above.
            if (this.Children[0].GetItemType() == EnumItemType.GLOVE)
            {
                key = 16;
            }
            else if (this.Children[0].GetItemType() == EnumItemType.SHIELD)
            {
                if (this.GetVariant() == ItemVariant.Default)
                {
                    key = 35;
                }
                else
                {
                    key = 46;
                }
            }
            else if (this.GetVariant() == ItemVariant.Default)
            {
                key = 32;
            }
            else
            {
                key = 43;
            }
            // Only the first entries of that list are shifted, one per vertex of the surviving
            // child.
            for (int l = 0; l < this.Children[0].GetVertices().Length; l++)
            {
                this.PartIndexMap[key][l] -= removedCount;
            }
        }
        // Runs last so the flags and mirrored parts reflect the children that remain.
        this.UpdateWeaponRendering();
    }
}
