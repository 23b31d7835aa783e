/*
 * Holds two view states and returns the transform, vertex count or vertices of one of them, chosen
 * by item variant. The overloads without an argument read the variant from the current session on
 * every call.
 */
using OpenTK;
using System;

public sealed class ViewProjectionSet
{
	private readonly ViewState primaryState;
	private readonly ViewState secondaryState;

	public ViewProjectionSet(ViewState primary, ViewState secondary)
	{
		primaryState = primary;
		secondaryState = secondary;
	}

	public Matrix4 GetTransform()
	{
		return GetTransform(AppContext.GetInstance().GetSession().GetVariant());
	}

	public Matrix4 GetTransform(ItemVariant variant)
	{
        // Primary selects the first state; every other variant value selects the second.
        return variant == ItemVariant.Primary ? primaryState.Transform : secondaryState.Transform;
	}

	public int GetVertexCount()
	{
		return GetVertexCount(AppContext.GetInstance().GetSession().GetVariant());
	}

	public int GetVertexCount(ItemVariant variant)
	{
		return variant == ItemVariant.Primary ? primaryState.VertexCount : secondaryState.VertexCount;
	}

	public Vector3[] GetVertices()
	{
		return GetVertices(AppContext.GetInstance().GetSession().GetVariant());
	}

	public Vector3[] GetVertices(ItemVariant variant)
	{
		return variant == ItemVariant.Primary ? primaryState.Vertices : secondaryState.Vertices;
	}

	public sealed class ViewState
	{
		public readonly int VertexCount;
		public readonly Matrix4 Transform;
		public readonly Vector3[] Vertices;

        /// <summary>
        /// This constructor leaves Vertices null, so GetVertices returns null for a state built
        /// this way.
        /// </summary>
        public ViewState(int vertexCount, Vector3 trans, Vector3 rot)
		{
			VertexCount = vertexCount;
			// The transform comes from the rotation and translation, with rotations applied in Y,
			// X, Z order.
			GeometryUtil.BuildTransform(GeometryUtil.RotationOrder.YXZ, ref rot, ref trans, out Transform);
		}

		public ViewState(int vertexCount, Vector3 trans, Vector3 rot, Vector3 a, Vector3 b)
		{
			VertexCount = vertexCount;
			GeometryUtil.BuildTransform(GeometryUtil.RotationOrder.YXZ, ref rot, ref trans, out Transform);
            // Stores exactly the two given points, a then b.
            Vertices = new Vector3[] {a, b};
		}
	}
}
