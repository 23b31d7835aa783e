/*
 * Describes tile records, each with a label, major and minor numbers, and child sub-entries.
 * Builds an index of two int-keyed dictionaries filled by ViewerFileLoader.LoadEntryTables when an
 * index is constructed, so creating an EntryTable loads its tables.
 */
using System;
using System.Collections.Generic;

public sealed partial class EntryTable
{
    public sealed class TileData
    {
        public TileData(int major, int minor)
        {
            Major = major;
            Minor = minor;
        }

        public string Label = string.Empty;
        public int Major;
        public int Minor;
        /// <summary>
        /// A capacity of 5 only preallocates space, and the list grows past it as needed.
        /// </summary>
        public List<TileData.SubEntry> Children = new List<TileData.SubEntry>(5);

        public sealed class SubEntry
        {
            public SubEntry(int subId, string subLabel)
            {
                SubId = subId;
                SubLabel = subLabel;
            }

            public int SubId;
            public string SubLabel = string.Empty;
        }
    }
    public sealed partial class EntryIndexes
    {
        /// <summary>
        /// Both dictionaries come back through out parameters, so the loader has to assign each
        /// one.
        /// </summary>
        public EntryIndexes() { ViewerFileLoader.LoadEntryTables(out this.tiles, out this.subEntries); }

        private Dictionary<int, TileData.SubEntry> subEntries;
        private Dictionary<int, TileData> tiles;
    }

    public EntryTable() { }

    /// <summary>
    /// This field initializer runs before the constructor body, so each new EntryTable starts a
    /// fresh load.
    /// </summary>
    public EntryTable.EntryIndexes Index = new EntryTable.EntryIndexes();
}
