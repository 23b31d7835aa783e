using System;

/// <summary>
/// One item instance held by a CursorState: the piece it is made from plus what the rules change
/// on it, its enhancement level (HitResolver), its element and element stack count
/// (CombatRules), its quantity, and the text line built from them.
/// </summary>
public sealed class ItemTooltip
{
    public readonly PlacedPiece Source;

    /// <summary>
    /// Enhancement level added by stones, shown as "+level" on the piece's label.
    /// </summary>
    public int LevelOffset;

    /// <summary>
    /// Element of the skills stacked on the piece, and the number of stacks (0-7).
    /// </summary>
    public DamageKind Element;
    public int StackCount;

    /// <summary>
    /// Number of uses left in a stack of usable pieces; 0 for a single piece.
    /// </summary>
    public int Quantity;

    /// <summary>
    /// Rebuilt by BuildText; empty while the piece has neither a level nor element stacks.
    /// </summary>
    public string Description = string.Empty;

    public ItemTooltip(PlacedPiece piece)
    {
        Source = piece;
        BuildText();
    }

    /// <summary>
    /// Rebuilds Description after the level or element changed: the bonus of the level, read from
    /// HitResolver.WeaponLevelBonuses for weapons and ArmorLevelBonuses for armour, then the element's bonus
    /// chance, scale and range for the current stack count, read from the CombatRules tables.
    /// </summary>
    public void BuildText()
    {
        int[] steps = (Source.Flags & ActorFlags.ElementMask) != 0 ? HitResolver.WeaponLevelBonuses : HitResolver.ArmorLevelBonuses;
        Description = LevelOffset > 0 ? "+" + steps[LevelOffset] : string.Empty;
        if (StackCount <= 0)
        {
            return;
        }
        int stacks = Math.Min(StackCount, CombatRules.ChargeSteps.Length - 1);
        Description = string.Format("{0} {1}% {2}% {3}", Description, CombatRules.ChargeSteps[stacks], CombatRules.ScaleLimits[stacks], CombatRules.RangeSteps[stacks]).TrimStart();
    }

    /// <summary>
    /// Uses the piece. Only kinds without an equipment slot (ActorFlags.Equippable, the quick-bar
    /// kinds) can be used; each use takes one from the quantity. Returns true when the piece is
    /// used up, so the caller discards it.
    /// </summary>
    public bool HandleAction()
    {
        if ((Source.Flags & ActorFlags.Equippable) == 0)
        {
            return false;
        }
        if (Quantity > 1)
        {
            Quantity--;
            return false;
        }
        Quantity = 0;
        return true;
    }
}
