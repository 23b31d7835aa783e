using System;

/// <summary>
/// Kind of a piece, one bit per kind, fixed by its entry category (PlacedPiece.FlagsFor). The
/// same fourteen bits are named three ways: by the category that gives them (Stand, Sleep,
/// Attack, ...), by the lists of the entry editor (WAND, BOW, ...) and by the equipment slot or
/// body part the piece goes to (Right, LeftA, Primary, Shield, ...). The masks at the end
/// combine several kinds.
/// </summary>
[Flags]
public enum ActorFlags
{
    None = 0,

    // Category 0 and 10: usable pieces, kept on the quick bar.
    Stand = 1 << 0,
    WAND = Stand,

    // Category 11.
    Sleep = 1 << 1,
    AXE = Sleep,

    // Categories 30-32, VariantEntry: the body, the primary appearance part.
    Attack = 1 << 2,
    LANCE = Attack,
    Middle = Attack,
    Primary = Attack,

    // Category 33, VariantPiece: the head, the secondary appearance part.
    Capture = 1 << 3,
    KNIFE = Capture,
    Top = Capture,
    Secondary = Capture,
    Head = Capture,

    // Categories 35-37: accessories.
    Move2 = 1 << 4,
    KATANA = Move2,
    TopRight = Move2,
    Tertiary = Move2,

    Move3 = 1 << 5,
    NUNCHAKU = Move3,
    TopLeft = Move3,
    Feet = Move3,

    // Rings fill the two bottom slots.
    Move = 1 << 6,
    FRAIL = Move,
    Paired = Move,
    Ring = Move,

    // Categories 40-80, ExtendedPiece: held items. The shield goes to the off hand, the four
    // weapon kinds share the main hand.
    Die = 1 << 7,
    SHIELD = Die,
    Right = Die,
    Shield = Die,

    Bomb = 1 << 8,
    SWORD = Bomb,
    LeftA = Bomb,
    Blade = Bomb,

    StartEnd = 1 << 9,
    HAMMER = StartEnd,
    LeftB = StartEnd,
    Blunt = StartEnd,

    Current = 1 << 10,
    SPEAR = Current,
    LeftC = Current,
    Polearm = Current,
    TwoHanded = Current,

    StartEnd2 = 1 << 11,
    BOW = StartEnd2,
    LeftD = StartEnd2,
    Ranged = StartEnd2,

    // Category 100: stones and skill gems, applied to other pieces.
    Special = 1 << 12,
    STAFF = Special,

    // Category 101.
    Special2 = 1 << 13,
    FAN = Special2,

    Armor = Primary | Secondary,
    Accessory = Tertiary | Feet | Ring,
    /// <summary>Kinds that take an element: the weapons.</summary>
    ElementMask = Blade | Blunt | Polearm | Ranged,
    /// <summary>Every kind that has an equipment slot.</summary>
    AnyPart = Primary | Secondary | Tertiary | Feet | Ring | Shield | Blade | Blunt | Polearm | Ranged,
    /// <summary>Kinds that go to the quick bar.</summary>
    Equippable = Stand,
}
