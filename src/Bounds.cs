/*
 * Holds two mutable OpenTK vectors, Min and Max; nothing keeps Min below Max.
 */
using OpenTK;

public sealed class Bounds
{
	public Vector3 Min;

	public Vector3 Max;
}
