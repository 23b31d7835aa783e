/// <summary>
/// Area level picked from the map position; the number of a level is also the number of its music
/// track. Normal is the reset value and matches no track, so the first pinned level after a reset
/// always counts as a change.
/// </summary>
public enum DetailLevel
{
    Level0 = 0,
    Level1 = 1,
    Level2 = 2,
    Level3 = 3,
    Level4 = 4,
    Level5 = 5,
    Level6 = 6,
    Level7 = 7,
    Level8 = 8,
    Level9 = 9,
    Normal = -1,
}
