using System;
using System.Collections.Generic;

public sealed partial class EntryTable
{
    public sealed partial class EntryIndexes
    {
        /// <summary>
        /// The tile with this number; throws KeyNotFoundException for a number the tables do not
        /// hold.
        /// </summary>
        public TileData GetTile(int major)
        {
            return this.tiles[major];
        }
    }
}
