/// <summary>
/// Display style of the viewer state (ViewerState.Mode); no named style is used yet, so the field
/// keeps its default value 0.
/// </summary>
public enum DisplayStyle
{
}
