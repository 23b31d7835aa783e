/// <summary>
/// How a material's texture cells are keyed: opaque cells are one cell wide and high, blended
/// cells two high, colour-keyed cells two wide and two high.
/// </summary>
public enum AlphaMode
{
    Opaque,
    ColorKeyed,
    Blended
}
