/// <summary>
/// Shading quality; the values are the indices of the three combo entries in the options form.
/// </summary>
public enum RenderQuality
{
    Low = 0,
    Medium = 1,
    High = 2,
}
