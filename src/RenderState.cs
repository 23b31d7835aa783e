using System.Collections;
using System.Collections.Generic;
using OpenTK.Graphics.OpenGL;

/// <summary>
/// Texture binding by resource id. Loaded textures are kept in ResourceCache.PageIndex (resource
/// id to GL texture name); AppContext.BoundTextureId holds the GL texture last bound here, and
/// binding the texture that is still bound is skipped unless forced. Every GL call must come from
/// the thread that owns the GL context; other threads hand their requests over as RenderCommands.
/// </summary>
internal static class RenderState
{
	/// <summary>
	/// Load requests queued by other threads, run on the GL thread before the next bind.
	/// </summary>
	private static readonly Queue<RenderCommand> pending = new Queue<RenderCommand>();

	/// <summary>
	/// Forgets which texture is bound (the GL context may be new) and loads the queued requests.
	/// </summary>
	public static void Reset()
	{
		AppContext.BoundTextureId = -1;
		LoadPending();
	}

	/// <summary>
	/// Runs a command. Preload loads its textures at once, so it must come from the GL thread;
	/// Queued only queues them, under the PageIndex sync root, to be loaded by the next bind.
	/// </summary>
	public static void Submit(RenderCommand command)
	{
		if (command.Kind == RenderCommand.CommandKind.Preload)
		{
			Run(command);
			return;
		}
		lock (((ICollection)ResourceCache.PageIndex).SyncRoot)
		{
			pending.Enqueue(command);
		}
	}

	/// <summary>
	/// Loads the texture of a resource unless it is loaded already: linear filtering or nearest,
	/// clamped to the edge or repeating.
	/// </summary>
	public static void LoadTexture(int id, bool linear, bool clamp)
	{
		GetTexture(id, linear, clamp);
	}

	/// <summary>
	/// Binds the texture of a resource; a texture not loaded yet is loaded with linear filtering
	/// and repeat. force binds even when the texture is the one bound last, as the first bind
	/// recorded into a display list must be.
	/// </summary>
	public static void BindTexture(int id, bool force)
	{
		BindTexture(id, force, true, false);
	}

	/// <summary>
	/// Binds the texture of a resource, loading it first with the given filtering and wrapping when
	/// it is not loaded yet.
	/// </summary>
	public static void BindTexture(int id, bool force, bool linear, bool clamp)
	{
		LoadPending();
		Bind(GetTexture(id, linear, clamp), force);
	}

	/// <summary>
	/// Binds one of the atlas textures.
	/// </summary>
	public static void BindTexture(TextureAtlas.TextureSlot slot)
	{
		Bind(Display.GetTextureAtlas().TextureIds[slot], false);
	}

	/// <summary>
	/// Binds a GL texture made elsewhere (a glyph or text texture) by its GL name.
	/// </summary>
	public static void BindGlTexture(int texture)
	{
		Bind(texture, false);
	}

	/// <summary>
	/// Records that texture is bound without binding it, after something that bound it outside
	/// this class, such as a replayed display list.
	/// </summary>
	public static void RestoreTexture(int texture)
	{
		AppContext.BoundTextureId = texture;
	}

	/// <summary>
	/// The GL texture name of a resource. A resource not loaded yet gets a new GL texture from its
	/// 256x256 RGBA pixels, recorded in PageIndex and left bound.
	/// </summary>
	public static int GetTexture(int id, bool linear, bool clamp)
	{
		int texture;
		if (ResourceCache.PageIndex.TryGetValue(id, out texture))
		{
			return texture;
		}
		byte[] pixels = ViewerFileLoader.ExpandPixelData(id);
		GL.GenTextures(1, out texture);
		GL.BindTexture(TextureTarget.Texture2D, texture);
		AppContext.BoundTextureId = texture;
		GL.PixelStore(PixelStoreParameter.UnpackAlignment, 4);
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, linear ? (int)TextureMagFilter.Linear : (int)TextureMagFilter.Nearest);
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, linear ? (int)TextureMinFilter.Linear : (int)TextureMinFilter.Nearest);
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, clamp ? (int)TextureWrapMode.ClampToEdge : (int)TextureWrapMode.Repeat);
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, clamp ? (int)TextureWrapMode.ClampToEdge : (int)TextureWrapMode.Repeat);
		GL.TexImage2D<byte>(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, 256, 256, 0, PixelFormat.Rgba, PixelType.UnsignedByte, pixels);
		ResourceCache.PageIndex[id] = texture;
		return texture;
	}

	/// <summary>
	/// The skip asks GL for the bound texture rather than trusting AppContext.BoundTextureId alone,
	/// because text drawing and the atlas loader bind textures directly with GL.BindTexture.
	/// </summary>
	private static void Bind(int texture, bool force)
	{
		int bound;
		GL.GetInteger(GetPName.TextureBinding2D, out bound);
		if (!force && texture == AppContext.BoundTextureId && texture == bound)
		{
			return;
		}
		GL.BindTexture(TextureTarget.Texture2D, texture);
		AppContext.BoundTextureId = texture;
	}

	private static void LoadPending()
	{
		RenderCommand[] commands;
		lock (((ICollection)ResourceCache.PageIndex).SyncRoot)
		{
			if (pending.Count == 0)
			{
				return;
			}
			commands = pending.ToArray();
			pending.Clear();
		}
		foreach (RenderCommand command in commands)
		{
			Run(command);
		}
	}

	private static void Run(RenderCommand command)
	{
		foreach (int id in command.Ids)
		{
			LoadTexture(id, command.Linear, command.Clamp);
		}
	}

	/// <summary>
	/// A request to load the textures of some resources with the given filtering and wrapping.
	/// </summary>
	public sealed class RenderCommand
	{
		public enum CommandKind
		{
			/// <summary>Load now; only from the GL thread.</summary>
			Preload,
			/// <summary>Queue for the GL thread; from any thread.</summary>
			Queued
		}

		public readonly CommandKind Kind;
		public readonly int[] Ids;
		public readonly bool Linear;
		public readonly bool Clamp;

		public RenderCommand(CommandKind kind, int[] ids, bool linear, bool clamp)
		{
			this.Kind = kind;
			this.Ids = ids;
			this.Linear = linear;
			this.Clamp = clamp;
		}
	}
}
