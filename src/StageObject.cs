/*
 * Map entry holding motions, level and slot, with a zone derived from its id and a name from
 * cached localized item names.
 */
using System;

public sealed class StageObject:MapEntry
{
    public readonly Holder Motions;
    public readonly int Level;
    public readonly int Slot;
    public readonly int Zone;

    public StageObject(int id, string path, MeshData mesh, TagInfo kind, Holder motions, int level, int slot):
        base(id, path, mesh, kind)
    {
        this.Motions = motions;
        this.Level = level;
        this.Slot = slot;
        // Integer division means ids 120 to 129 all look up zone key 12.
        Levels.GetZone(id/10, out this.Zone);
    }

    public override string GetName()
    {
        Localization.CacheEntry entry;
        if (AppContext.GetInstance().Localization.ItemNames.TryGetValue(this.Id, out entry))
        {
            return entry.GetText();
        }

        // Ids with no cached name give an empty string, not null.
        return string.Empty;
    }
}
