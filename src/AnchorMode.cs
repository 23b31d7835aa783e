/// <summary>
/// How ViewportScreen.OnResize places a panel: Anchored centres it on AnchorPoint (a fraction of
/// the viewport), Relative keeps it Offset away from the corner named by Anchor.
/// </summary>
public enum AnchorMode
{
    Anchored,
    Relative,
}
