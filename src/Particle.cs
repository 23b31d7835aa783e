/*
 * Stores three vectors plus a weight and two bone integers, all defaulting to zero.
 */
using OpenTK;

public sealed class Particle
{
	public Vector3 Position;

	public Vector3 Normal;

	public Vector3 Tangent;

	public float Weight = 0f;

	public int BoneIndex = 0;

	public int BoneCount = 0;
}
