/// <summary>
/// Which of the two item sets is in use. The values are bits, tested against a piece's owner
/// flags. Each set is also named by the mesh pair or handler it selects.
/// </summary>
public enum ItemVariant
{
    First = 1,
    Primary = First,
    Plain = First,
    Default = First,
    WALK_PORTRAIT_SMALL = First,

    Second = 2,
    Secondary = Second,
    Weapon = Second,
    Alternate = Second,
    Enhanced = Second,
}
