/// <summary>
/// Element of an item. The rules name the four elements Fire, Water, Wind and Earth; the item
/// labels name the same four Fire, Cold (Ice), Lightning and Physical. Zero is no element.
/// </summary>
public enum DamageKind
{
    Fire = 1,
    Water = 2,
    Cold = Water,
    Ice = Water,
    Wind = 3,
    Lightning = Wind,
    Earth = 4,
    Physical = Earth,
}
