/// <summary>
/// Category of a placed piece: bits 8 and up of its id (ResourceCache.BuildEntries,
/// PlacedPiece.TypeOf). The values are the category numbers ResourcePathResolver.BuildNameCode
/// names.
/// </summary>
public enum EntryCategory
{
    Stand = 0,
    Walk = 10,
    Sleep = 11,
    Attack = 30,
    Attack2 = 31,
    Attack3 = 32,
    Capture = 33,
    Move2 = 35,
    Move3 = 36,
    Move = 37,
    Die = 40,
    Bomb = 50,
    StartEnd = 60,
    Current = 70,
    StartEnd2 = 80,
    Special = 100,
    Special2 = 101
}
