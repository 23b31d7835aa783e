/// <summary>
/// How a panel sits in the viewport: docked to an edge, floating, detached or hidden.
/// </summary>
public enum DockMode
{
    Docked,
    Floating,
    Detached,
    Hidden,
}
