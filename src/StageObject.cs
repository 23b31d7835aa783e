using System;

public sealed class StageObject:MapEntry
{
    public readonly Holder Owner;
    public readonly int Level;
    public readonly int Slot;
    public readonly int Zone;

    public StageObject(int id, string path, MeshData pf, TagInfo bd, Holder kind, int ocount, int maxO4):
        base(id, path, pf, bd)
    {
        this.Owner = kind;
        this.Level = ocount;
        this.Slot = maxO4;
        // The zone lookup uses the id divided by ten, so ids 120–129 share one zone.
        Levels.GetZone(id/10, out this.Zone);
    }

    public override string GetName()
    {
        Localization.CacheEntry dir;
        if (AppContext.GetInstance().Localization.ItemNames.TryGetValue(this.Id, out dir))
        {
            return dir.GetText();
        }

        // Returns an empty string when no localized entry exists for this id.
        return string.Empty;
    }
}
