using System;

public sealed class TextureRegion
{
    public readonly int Id;
    public readonly string Name;
    public readonly SpriteSheetInfo Size;
    public readonly int OriginX;
    public readonly int OriginY;

    public readonly int Frames;
    public readonly int Delay;
    public readonly int Flags;

    /// <summary>
    /// A sprite sheet is required; the other values are stored without checks.
    /// </summary>
    public TextureRegion(int id, string filename, SpriteSheetInfo attrib, int light, int somber, int twas, int sunshineHour, int dayTime)
    {
        if (attrib == null) throw new ArgumentNullException();
        Size = attrib;
        Id = id;
        Name = filename;
        OriginX = light;
        OriginY = somber;
        Frames = twas;
        Delay = sunshineHour;
        Flags = dayTime;
    }
}
