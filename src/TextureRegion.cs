/*
 * Immutable description of a named texture region. It holds the region's sheet layout, origin,
 * frame count, frame delay and flags.
 */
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

    public TextureRegion(int id, string filename, SpriteSheetInfo sheet, int originX, int originY, int frames, int delay, int flags)
    {
        // A null sheet throws before any field is set. No other argument is checked, so a null
        // filename is stored as given.
        if (sheet == null) throw new ArgumentNullException();
        Size = sheet;
        Id = id;
        Name = filename;
        OriginX = originX;
        OriginY = originY;
        Frames = frames;
        Delay = delay;
        Flags = flags;
    }
}
