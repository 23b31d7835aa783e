/*
 * Holds an object's layer, position, velocity and scale; scale starts at one on each axis.
 */
using OpenTK;

public sealed class SpatialState {
	public int Layer;
	public Vector3 Position;
	public Vector3 Velocity;
	public Vector3 Scale = new Vector3(1f, 1f, 1f);

	public SpatialState() {
	}
}
