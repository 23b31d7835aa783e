/*
 * Extends PlacedPiece with two meshes and chooses between them. SelectVariant returns the primary
 * mesh for WALK_PORTRAIT_SMALL only and the secondary mesh for every other variant. GetVariant
 * makes the same choice from the current session's variant, so its result can change from call to
 * call.
 */
using System;
using OpenTK;
using Fendavio.Data;

/// <summary>
/// キャラクター複合
/// </summary>
public sealed class VariantEntry : PlacedPiece
{
    private readonly MeshData primaryMesh;
    private readonly MeshData secondaryMesh;

    /// <summary>
    /// キャラクター複合を生成します。
    /// </summary>
    public VariantEntry(int id, string code, MeshData mesh, SpriteSheetInfo sprite, ConfigSnapshot shape, EntryFlags owner, MeshData primaryMesh, MeshData secondaryMesh)
        : base(id, code, mesh, sprite, shape, owner)
    {
        this.primaryMesh = primaryMesh;
        this.secondaryMesh = secondaryMesh;
    }

    public MeshData SelectVariant(ItemVariant variant)
    {
        if (variant == ItemVariant.WALK_PORTRAIT_SMALL)
        {
            return primaryMesh;
        }
        return secondaryMesh;
    }

    public MeshData GetVariant()
    {
        return SelectVariant(AppContext.GetInstance().GetSession().GetVariant());
    }
}
