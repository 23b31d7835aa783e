using OpenTK.Graphics.OpenGL;

/// <summary>
/// Sets the GL state a submesh's flags ask for and puts the previous state back afterwards. Each
/// Apply(MeshFlags) or ApplyLoop must be matched by Revert or RevertLoop, since the state is kept
/// on the GL attribute stack; inside a display list both calls are recorded with it.
/// </summary>
internal static class GlAttributeGuard
{
	/// <summary>
	/// GL's own ambient light-model colour, put back by Apply().
	/// </summary>
	private static readonly float[] DefaultAmbient = new float[] { 0.2f, 0.2f, 0.2f, 1f };

	/// <summary>
	/// Saves the enable and lighting state, then switches lighting off for a NoLighting submesh.
	/// </summary>
	public static void Apply(MeshFlags flags)
	{
		GL.PushAttrib(AttribMask.EnableBit | AttribMask.LightingBit);
		if ((flags & MeshFlags.NoLighting) == MeshFlags.NoLighting)
		{
			GL.Disable(EnableCap.Lighting);
		}
	}

	/// <summary>
	/// Restores the state saved by Apply(MeshFlags).
	/// </summary>
	public static void Revert(MeshFlags flags)
	{
		GL.PopAttrib();
	}

	/// <summary>
	/// The same state change for a model drawn from the object placement loop, made outside its
	/// display list so it also holds when the list is replayed.
	/// </summary>
	public static void ApplyLoop(MeshFlags flags)
	{
		Apply(flags);
	}

	/// <summary>
	/// Restores the state saved by ApplyLoop.
	/// </summary>
	public static void RevertLoop(MeshFlags flags)
	{
		Revert(flags);
	}

	/// <summary>
	/// Lights the model with its own ambient level: light is 0 to 255, 255 being full white.
	/// </summary>
	public static void Apply(int light)
	{
		float level = light / 255f;
		GL.LightModel(LightModelParameter.LightModelAmbient, new float[] { level, level, level, 1f });
	}

	/// <summary>
	/// Puts the ambient light-model colour back to GL's default after a lit model.
	/// </summary>
	public static void Apply()
	{
		GL.LightModel(LightModelParameter.LightModelAmbient, DefaultAmbient);
	}
}
