using System.Collections.Generic;

/// <summary>
/// The item lists the item-list panel can show, keyed by the list key that a SelectItem command
/// carries. It starts empty: a key that was never added is not a known option.
/// </summary>
public sealed class OptionsData : Dictionary<string, OptionsData.ItemSet>
{
    /// <summary>
    /// The pieces of one list.
    /// </summary>
    public sealed class ItemSet
    {
        public readonly List<PlacedPiece> Pieces = new List<PlacedPiece>();

        /// <summary>
        /// One entry for each piece of the list that the given item set may use, in list order; a
        /// piece is usable when its owner flags hold the item set's bit.
        /// </summary>
        public List<ItemTooltip> CollectItems(ItemVariant player)
        {
            List<ItemTooltip> items = new List<ItemTooltip>();
            foreach (PlacedPiece piece in this.Pieces)
            {
                if (piece != null && ((int)piece.Owner & (int)player) != 0)
                {
                    items.Add(new ItemTooltip(piece));
                }
            }
            return items;
        }
    }
}
