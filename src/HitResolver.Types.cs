public sealed partial class HitResolver {
    /// <summary>
    /// Kind and tier of a stone, one bit each. Restricted, Labeled and Special all name the mask
    /// of every stone.
    /// </summary>
    [System.Flags]
    public enum PieceFlagMask {
        None = 0,
        ArmorLow = 1,
        ArmorMid = 2,
        ArmorHigh = 4,
        WeaponLow = 8,
        WeaponMid = 16,
        WeaponHigh = 32,
        Restricted = ArmorLow | ArmorMid | ArmorHigh | WeaponLow | WeaponMid | WeaponHigh,
        Labeled = Restricted,
        Special = Restricted,
    }

    /// <summary>
    /// ResolveHit answers None (not a stone), Rejected or Accepted; RollOutcome answers how the
    /// level moved, or Consumed when the item is used up.
    /// </summary>
    public enum PieceFlagResult {
        None,
        Rejected,
        Accepted,
        RaisedOne,
        RaisedTwo,
        RaisedThree,
        Decreased,
        Consumed,
    }
}
