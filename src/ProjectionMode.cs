/// <summary>
/// Camera projection of the viewer state (ViewerState.CameraMode); only the default value 0 is set
/// (ViewerState reset).
/// </summary>
public enum ProjectionMode
{
}
