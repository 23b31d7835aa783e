using System;
using System.Drawing;
using OpenTK;
using OpenTK.Graphics;

public sealed class SpriteFrame
{
    public readonly int Id;
    public readonly float[] Values;
    public readonly int[] Indices;
    public readonly ColorFormat Kind;
    public readonly Color4 TintTop;
    public readonly Color4 TintBottom;
    public readonly AlphaMode Mode;
    public readonly RectangleF UvRect;
    public readonly RectangleF[] Regions;
    public readonly int Layer;
    public readonly int Category;
    public readonly int Duration;
    public readonly int Phase;
    public readonly OpenTK.Vector3 Offset;
    public readonly bool IsLooping, IsReversed, IsVisible;
    public readonly float Speed;

    public SpriteFrame(int index, ColorFormat kind, float[] values, int[] indices, OpenTK.Graphics.Color4 tintTop, OpenTK.Graphics.Color4 tintBottom, byte flags, AlphaMode mode, int cellX, int cellY, RectangleF[] regions, int layer)
    {
        this.Id = index;
        this.Kind = kind;
        this.Values = values;
        this.Indices = indices;
        this.TintTop = tintTop;
        this.TintBottom = tintBottom;
        this.Mode = mode;
        // Opaque and Blended frames use one cell width, other modes two; only Opaque uses one cell
        // height.
        int w = (this.Mode == AlphaMode.Opaque || this.Mode == AlphaMode.Blended) ? 1 : 2;
        int h = (this.Mode == AlphaMode.Opaque) ? 1 : 2;
        // Converts the grid cell (cellX, cellY) to normalized UVs on a 256-pixel sheet: cell 1
        // gives (1/8*255+0.5)/256 ≈ 0.1265; size is w/8 minus one texel.
        this.UvRect = new RectangleF((cellX / 8f * 255f + 0.5f) / 256f,
            (cellY / 8f * 255f + 0.5f) / 256f,
            w / 8f - 0.00390625f,
            h / 8f - 0.00390625f);
        this.Regions = regions;
        this.Layer = layer;
        // Values must hold at least 12 entries; indices 3–5, 7, 8, 9 and 11 are read.
        this.Offset = new OpenTK.Vector3(values[3], values[4], values[5]);
        this.Category = (int)values[8];
        // Only Secondary (line) frames may have category zero; any other format with zero throws.
        if(this.Category == 0 && kind != ColorFormat.Secondary)
        {
            throw new System.Exception();
        }
        this.Phase = (int)values[11];
        this.IsLooping = (flags & 1) == 1;
        this.IsReversed = (flags & 2) == 2;
        this.IsVisible = (flags & 8) == 8;
        this.Speed = values[9];
        // Rounds the stored duration to the nearest integer, e.g. 2.6 becomes 3.
        this.Duration = (int)(values[7]+.5);
    }
}

public sealed class MenuItem:MapEntry
{
    public readonly WeaponMotionSet MotionSet;
    public static readonly int DefaultSecondaryModelId = 8703;
    public static readonly int DefaultPrimaryModelId = 7935;

    public MenuItem(int id, string path, MeshData mesh, TagInfo definition, WeaponMotionSet motionSet):
        base(id, path, mesh, definition)
    {
        this.MotionSet = motionSet;
    }
}
