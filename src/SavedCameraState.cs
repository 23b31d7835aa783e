/*
 * Stores a camera heading with a position defaulting to the origin and a tint defaulting to all
 * ones.
 */
using OpenTK;

public sealed class SavedCameraState {
    public Heading Camera;
    public Vector3 Tint = new Vector3(1F, 1F, 1F);
    public Vector3 Position = new Vector3(0F, 0F, 0F);
}
