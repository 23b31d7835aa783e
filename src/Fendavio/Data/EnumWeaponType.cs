namespace Fendavio.Data
{
    /// <summary>
    /// The weapon stances a character has a motion set for (WeaponMotionSet).
    /// </summary>
    public enum EnumWeaponType
    {
        PEACE,
        FIST,
        SWORD,
        AXE,
        SPEAR,
        GLOVE1,
        GLOVE2
    }
}
