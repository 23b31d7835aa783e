/// <summary>
/// Layout of an effect material, chosen by its id range in MaterialLoader. Secondary materials
/// (16384-32767) carry 13 floats and two ints and are drawn as lines; the others carry 17 floats
/// and six ints and are drawn as particles.
/// </summary>
public enum ColorFormat
{
    Primary,
    Secondary,
    Tertiary,
    Other
}
