/*
 * Holds a species record's id, row, column, kind and variant. GetName looks up Id in the localized
 * item names and returns an empty string when no name exists.
 */
using System;

internal sealed class NameLookup
{
    public readonly int Id;
    public readonly int Row;
    public readonly int Column;
    public readonly TagInfo Kind;
    public readonly int Variant;

    public NameLookup(int __id, int __row, int __column, TagInfo __kind, int __variant)
    {
        this.Id = __id;
        this.Row = __row;
        this.Column = __column;
        this.Kind = __kind;
        this.Variant = __variant;
    }

    public string GetName()
    {
        Localization.CacheEntry entry;
        if (AppContext.GetInstance().Localization.ItemNames.TryGetValue(this.Id, out entry))
        {
            return entry.GetText();
        }
        return string.Empty;
    }
}
