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

    public SpriteFrame(int index, ColorFormat kind, float[] posBegun, int[] uv, OpenTK.Graphics.Color4 shift, OpenTK.Graphics.Color4 lightShift, byte bitmask, AlphaMode som, int somX, int sompart, RectangleF[] tile, int tileNum)
    {
        this.Id = index;
        this.Kind = kind;
        this.Values = posBegun;
        this.Indices = uv;
        this.TintTop = shift;
        this.TintBottom = lightShift;
        this.Mode = som;
        // Opaque and Blended frames use one cell width, other modes two; only Opaque uses one cell
        // height.
        int w = (this.Mode == AlphaMode.Opaque || this.Mode == AlphaMode.Blended) ? 1 : 2;
        int h = (this.Mode == AlphaMode.Opaque) ? 1 : 2;
        // Converts the grid cell (somX, sompart) to normalized UVs on a 256-pixel sheet: cell 1
        // gives (1/8*255+0.5)/256 ≈ 0.1265; size is w/8 minus one texel.
        this.UvRect = new RectangleF((somX / 8f * 255f + 0.5f) / 256f,
            (sompart / 8f * 255f + 0.5f) / 256f,
            w / 8f - 0.00390625f,
            h / 8f - 0.00390625f);
        this.Regions = tile;
        this.Layer = tileNum;
        // Values must hold at least 12 entries; indices 3–5, 7, 8, 9 and 11 are read.
        this.Offset = new OpenTK.Vector3(posBegun[3], posBegun[4], posBegun[5]);
        this.Category = (int)posBegun[8];
        // Only Secondary (line) frames may have category zero; any other format with zero throws.
        if(this.Category == 0 && kind != ColorFormat.Secondary)
        {
            throw new System.Exception();
        }
        this.Phase = (int)posBegun[11];
        this.IsLooping = (bitmask & 1) == 1;
        this.IsReversed = (bitmask & 2) == 2;
        this.IsVisible = (bitmask & 8) == 8;
        this.Speed = posBegun[9];
        // Rounds the stored duration to the nearest integer, e.g. 2.6 becomes 3.
        this.Duration = (int)(posBegun[7]+.5);
    }
}

public sealed class MenuItem:MapEntry
{
    public readonly WeaponMotionSet Definition2;
    public static readonly int DefaultWidth = 8703;
    public static readonly int DefaultHeight = 7935;

    public MenuItem(int id, string path, MeshData pf, TagInfo bd, WeaponMotionSet kind):
        base(id, path, pf, bd)
    {
        this.Definition2 = kind;
    }
}
