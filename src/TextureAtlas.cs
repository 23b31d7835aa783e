/*
 * Builds the OpenGL 2D textures the program draws with, plus a few lookup tables kept with them.
 * LoadAtlasTextures decodes pixel resources through ViewerFileLoader.ExpandPixelData and cuts
 * rectangles out of them with ExtractRegion. It pastes those rectangles into large RGBA textures
 * with TexSubImage2D and records each texture name in TextureIds under a TextureSlot key. Release
 * deletes every recorded texture, empties the map, then calls LoadAtlasTextures and
 * LoadCursorTexture; the second writes into the Hud texture the first creates. LoadIconBitmap
 * copies a 16x16 bitmap into the PaletteTest texture and spreads its 256 pixels as 9x9 swatches
 * over the ColorPalette texture.
 */
using System.Collections.Generic;
using Fendavio;
using OpenTK.Graphics.OpenGL;

public sealed partial class TextureAtlas
{
	/// <summary>
	/// Lookup table of 256 entries where entry i holds i/256, so entry 128 is 0.5 and entry 255 is
	/// about 0.996. It is filled by the static constructor, so it is ready before any member of the
	/// class is first used.
	/// </summary>
	public static float[] Fractions;

	/// <summary>
	/// Per-byte source shift used only by ExtractRegion's safeMode, indexed by byte position modulo
	/// 4. Byte 0 of a pixel reads two bytes ahead and byte 2 reads two bytes back, so the first and
	/// third channels trade places while the second and fourth stay put.
	/// </summary>
	private static int[] SwapOffsets;

	/// <summary>
	/// Maps each code passed to AddCharMapping to the value RenderState.GetTexture returned for it.
	/// Keys are unique because Dictionary.Add rejects a repeat.
	/// </summary>
	public Dictionary<int, int> CharMapPrimary = new Dictionary<int, int>();

	/// <summary>
	/// Filled by AddCharMappingAlt; it holds the same kind of value as CharMapPrimary, obtained
	/// with the same GetTexture arguments.
	/// </summary>
	public Dictionary<int, int> CharMapSecondary = new Dictionary<int, int>();

	/// <summary>
	/// GL texture name per slot. LoadAtlasTextures fills it in a fixed order and Release empties
	/// it. Every insert uses Add, so the loader can run only once between clears. The Blacksmith
	/// key exists only when the language test in the loader passes, and it may hold 0 instead of a
	/// generated name.
	/// </summary>
	public Dictionary<TextureAtlas.TextureSlot, int> TextureIds = new Dictionary<TextureAtlas.TextureSlot, int>();

	/// <summary>
	/// Nine entries, but the constructor fills only indices 1 through 8. Index 0 stays a default
	/// struct with every field zero, including Padding, because the struct constructor never runs
	/// for it.
	/// </summary>
	public TextureAtlas.GlyphMetrics[] Glyphs = new TextureAtlas.GlyphMetrics[9];

	/// <summary>
	/// Runs once before the first use of the class, so ExtractRegion can always rely on SwapOffsets
	/// being set.
	/// </summary>
	static TextureAtlas()
	{
		TextureAtlas.Fractions = new float[256];
		// Exactly four entries, matching the j % 4 and col % 4 indexing in ExtractRegion; each
		// pair of opposite offsets sums to zero within a pixel.
		TextureAtlas.SwapOffsets = new int[]
		{
			2,
			0,
			-2,
			0
		};
		// The 256f literal forces float division; with integer division every entry except none
		// would truncate to 0.
		for (int i = 0; i < 256; i++)
		{
			TextureAtlas.Fractions[i] = i / 256f;
		}
	}

	/// <summary>
	/// Fills the per-instance glyph table. Entries 3 and 4 share the same first and third arguments
	/// and differ only in the second.
	/// </summary>
	public TextureAtlas()
	{
		this.Glyphs[1] = new TextureAtlas.GlyphMetrics(61500, -5, 0.37254903f, 0.25f);
		this.Glyphs[2] = new TextureAtlas.GlyphMetrics(61501, -16, 0.37254903f, 0.25f);
		this.Glyphs[3] = new TextureAtlas.GlyphMetrics(61502, -9, 0.56078434f, 0.25f);
		this.Glyphs[4] = new TextureAtlas.GlyphMetrics(61502, -60, 0.56078434f, 0.25f);
		this.Glyphs[5] = new TextureAtlas.GlyphMetrics(61503, -30, 0.7647059f, 1f);
		this.Glyphs[6] = new TextureAtlas.GlyphMetrics(61504, -50, 0.37254903f, 0.25f);
		this.Glyphs[7] = new TextureAtlas.GlyphMetrics(61505, 12, 0.9019608f, 0.25f);
		this.Glyphs[8] = new TextureAtlas.GlyphMetrics(61506, 6, 0.39215687f, 1f);
	}

	public static void BindTextureHandle(int textureId, TextureAtlas.TextureHandle handle)
	{
		// Skips the bind when the id equals AppContext.BoundTextureId; the handle argument is not
		// used.
		if (textureId == AppContext.BoundTextureId)
		{
			return;
		}
		GL.BindTexture(TextureTarget.Texture2D, textureId);
	}

	public static void ReserveSlot(int slot, int size)
	{
	}

	public void Placeholder()
	{
	}

	/// <summary>
	/// Passes all three arguments unchanged to RenderState.LoadTexture; nothing in this instance is
	/// read or changed.
	/// </summary>
	public void ApplyRenderState(int id, bool primary, bool secondary)
	{
		RenderState.LoadTexture(id, primary, secondary);
	}

	/// <summary>
	/// Asks RenderState.GetTexture for the code with the flags true and false, then stores the
	/// result under that code.
	/// </summary>
	public void AddCharMapping(int code)
	{
		int value = RenderState.GetTexture(code, true, false);
		// Dictionary.Add throws if the code is already present in the map.
		this.CharMapPrimary.Add(code, value);
	}

	/// <summary>
	/// Same steps as AddCharMapping with the same true and false arguments; only the target map
	/// differs, and a repeated code also throws here.
	/// </summary>
	public void AddCharMappingAlt(int code)
	{
		int value = RenderState.GetTexture(code, true, false);
		this.CharMapSecondary.Add(code, value);
	}

	/// <summary>
	/// The order of steps matters. Textures are deleted before the map is cleared, because
	/// afterwards their names would be lost. The map is cleared before reloading, because
	/// LoadAtlasTextures uses Add and would throw on any slot still present. The cursor load comes
	/// last because it binds the Hud slot, which the loader creates last.
	/// </summary>
	public void Release()
	{
		foreach (KeyValuePair<TextureAtlas.TextureSlot, int> keyValuePair in this.TextureIds)
		{
			// A slot holding 0, such as the Blacksmith fallback, is passed here too;
			// glDeleteTextures silently skips the name zero.
			GL.DeleteTexture(keyValuePair.Value);
		}
		this.TextureIds.Clear();
		this.LoadAtlasTextures();
		this.LoadCursorTexture();
	}

	/// <summary>
	/// Each texture follows the same steps. It generates a name and binds it, sets unpack alignment
	/// and linear filters, and allocates level 0 from a zeroed buffer of the exact size. It then
	/// pastes sub-rectangles and records the name in TextureIds. Every ExtractRegion call treats
	/// its source as 256 pixels wide. Each TexSubImage2D writes into whatever texture is bound at
	/// that moment, so the paste calls must stay after their own BindTexture.
	/// </summary>
	public void LoadAtlasTextures()
	{
		byte[] array = ViewerFileLoader.ExpandPixelData(62100);
		// When the first resource cannot be decoded, the method returns before generating any
		// texture, so TextureIds is left exactly as it was.
		if (array == null)
		{
			return;
		}
		byte[] pixels = null;
		// Sizes are width*height*4 bytes: 512*512*4 = 1,048,576, 16*16*4 = 1024, 512*1024*4 =
		// 4,194,304 and 256*256*4 = 262,144. Each matches one TexImage2D size, so every texel
		// starts as zero, which is transparent black. glTexImage2D copies the client data, so the
		// same blank array can seed several textures.
		byte[] blank512 = new byte[1048576];
		byte[] blank16 = new byte[1024];
		byte[] blank512x1024 = new byte[4194304];
		byte[] blank256 = new byte[262144];
		// Overwritten by every GenTextures call below; after each Add it is reused for the next
		// texture.
		int texture = 0;
		GL.GenTextures(1, out texture);
		GL.BindTexture(TextureTarget.Texture2D, texture);
		// Every upload is RGBA with unsigned bytes, so a row is width*4 bytes and always a
		// multiple of 4. With this alignment GL expects no row padding, which matches the tightly
		// packed arrays ExtractRegion returns.
		GL.PixelStore(PixelStoreParameter.UnpackAlignment, 4);
		// Linear minification needs no mipmaps, so a single level is enough for the texture to be
		// complete.
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
		// Allocates the full 512x512 level before any paste; TexSubImage2D can only write inside
		// an existing level.
		GL.TexImage2D<byte>(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, 512, 512, 0, PixelFormat.Rgba, PixelType.UnsignedByte, blank512);
		// Worked example: the source block starts at column 113, row 72, so its first byte is
		// 72*1024 + 113*4 = 74,180. It spans to column 256 and row 256, which is the bottom-right
		// corner of a 256x256 source. It lands at x 113, y 0 in the atlas.
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 113, 0, 143, 184, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 113, 72, 143, 184, TextureAtlas.SpriteTransform.None, false));
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 0, 80, 113, 104, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 0, 152, 113, 104, TextureAtlas.SpriteTransform.None, false));
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 179, 184, 82, 93, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 0, 59, 82, 93, TextureAtlas.SpriteTransform.None, false));
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 256, 16, 27, 93, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 82, 59, 27, 93, TextureAtlas.SpriteTransform.None, false));
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 283, 29, 5, 80, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 109, 72, 5, 80, TextureAtlas.SpriteTransform.None, false));
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 287, 50, 109, 59, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 0, 0, 109, 59, TextureAtlas.SpriteTransform.None, false));
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 256, 109, 147, 72, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 109, 0, 147, 72, TextureAtlas.SpriteTransform.None, false));
		// Recorded only after all pastes into this texture are done; the name itself does not
		// change.
		this.TextureIds.Add(TextureAtlas.TextureSlot.Default, texture);
		array = null;
		// The Blacksmith slot is built only when the current language equals the looked-up string.
		// Otherwise no key is added at all, so code reading that slot with the indexer must expect
		// it to be missing.
		if (AppContext.GetInstance().GetState().Language == StringDecoder.LookupString(-1118842518))
		{
			array = ViewerFileLoader.ExpandPixelData(64310);
			pixels = ViewerFileLoader.ExpandPixelData(64311);
			if (array != null && pixels != null)
			{
				GL.GenTextures(1, out texture);
				GL.BindTexture(TextureTarget.Texture2D, texture);
				GL.PixelStore(PixelStoreParameter.UnpackAlignment, 4);
				GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
				GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
				GL.TexImage2D<byte>(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, 512, 512, 0, PixelFormat.Rgba, PixelType.UnsignedByte, blank512);
				// The whole first resource is uploaded as-is at x 20, without going through
				// ExtractRegion, so its byte order is used directly.
				GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 20, 0, 256, 256, PixelFormat.Rgba, PixelType.UnsignedByte, array);
				// Two 148x84 strips taken from rows 0 and 84 of the second resource are placed
				// side by side along y 256, ending at x 296.
				GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 0, 256, 148, 84, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(pixels, 256, 0, 0, 148, 84, TextureAtlas.SpriteTransform.None, false));
				GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 148, 256, 148, 84, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(pixels, 256, 0, 84, 148, 84, TextureAtlas.SpriteTransform.None, false));
				this.TextureIds.Add(TextureAtlas.TextureSlot.Blacksmith, texture);
			}
			else
			{
				// Stores 0 when either resource is missing, so the key still exists in that case.
				this.TextureIds.Add(TextureAtlas.TextureSlot.Blacksmith, 0);
			}
			array = null;
			pixels = null;
		}
		// This resource becomes the entire 256x256 texture through TexImage2D itself, so no blank
		// buffer is needed.
		array = ViewerFileLoader.ExpandPixelData(62101);
		GL.GenTextures(1, out texture);
		GL.BindTexture(TextureTarget.Texture2D, texture);
		GL.PixelStore(PixelStoreParameter.UnpackAlignment, 4);
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
		// ClampToEdge keeps sampling near the border from wrapping to the opposite side. The
		// Default texture above does not set it and keeps GL's default repeat wrap.
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)TextureWrapMode.ClampToEdge);
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)TextureWrapMode.ClampToEdge);
		GL.TexImage2D<byte>(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, 256, 256, 0, PixelFormat.Rgba, PixelType.UnsignedByte, array);
		this.TextureIds.Add(TextureAtlas.TextureSlot.LoginPanel, texture);
		array = null;
		array = ViewerFileLoader.ExpandPixelData(64300);
		pixels = ViewerFileLoader.ExpandPixelData(64301);
		GL.GenTextures(1, out texture);
		GL.BindTexture(TextureTarget.Texture2D, texture);
		GL.PixelStore(PixelStoreParameter.UnpackAlignment, 4);
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)TextureWrapMode.ClampToEdge);
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)TextureWrapMode.ClampToEdge);
		GL.TexImage2D<byte>(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, 512, 512, 0, PixelFormat.Rgba, PixelType.UnsignedByte, blank512);
		// The layout is 351 pixels wide in two rows. The top row is the 256-wide first resource
		// followed by a 95-wide strip. The bottom row at y 256 is three pieces, 161 + 161 + 29 =
		// 351, each 45 tall. They are cut from column 95 of the second resource at rows 0, 45 and
		// 90, where 95 + 161 reaches the source's right edge.
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 0, 0, 256, 256, PixelFormat.Rgba, PixelType.UnsignedByte, array);
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 256, 0, 95, 256, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(pixels, 256, 0, 0, 95, 256, TextureAtlas.SpriteTransform.None, false));
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 0, 256, 161, 45, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(pixels, 256, 95, 0, 161, 45, TextureAtlas.SpriteTransform.None, false));
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 161, 256, 161, 45, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(pixels, 256, 95, 45, 161, 45, TextureAtlas.SpriteTransform.None, false));
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 322, 256, 29, 45, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(pixels, 256, 95, 90, 29, 45, TextureAtlas.SpriteTransform.None, false));
		this.TextureIds.Add(TextureAtlas.TextureSlot.EditorBackground, texture);
		array = null;
		pixels = null;
		GL.GenTextures(1, out texture);
		GL.BindTexture(TextureTarget.Texture2D, texture);
		GL.PixelStore(PixelStoreParameter.UnpackAlignment, 4);
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)TextureWrapMode.ClampToEdge);
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)TextureWrapMode.ClampToEdge);
		// A blank 16x16 texture that LoadIconBitmap later overwrites with the icon file's pixels.
		GL.TexImage2D<byte>(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, 16, 16, 0, PixelFormat.Rgba, PixelType.UnsignedByte, blank16);
		this.TextureIds.Add(TextureAtlas.TextureSlot.PaletteTest, texture);
		GL.GenTextures(1, out texture);
		GL.BindTexture(TextureTarget.Texture2D, texture);
		GL.PixelStore(PixelStoreParameter.UnpackAlignment, 4);
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)TextureWrapMode.ClampToEdge);
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)TextureWrapMode.ClampToEdge);
		// A blank 256x256 texture that LoadIconBitmap fills with a 16 by 16 grid of swatches
		// covering x and y from 0 to 159.
		GL.TexImage2D<byte>(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, 256, 256, 0, PixelFormat.Rgba, PixelType.UnsignedByte, blank256);
		this.TextureIds.Add(TextureAtlas.TextureSlot.ColorPalette, texture);
		GL.GenTextures(1, out texture);
		GL.BindTexture(TextureTarget.Texture2D, texture);
		GL.PixelStore(PixelStoreParameter.UnpackAlignment, 4);
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)TextureWrapMode.ClampToEdge);
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)TextureWrapMode.ClampToEdge);
		GL.TexImage2D<byte>(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, 512, 1024, 0, PixelFormat.Rgba, PixelType.UnsignedByte, blank512x1024);
		array = ViewerFileLoader.ExpandPixelData(62005);
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 0, 0, 256, 256, PixelFormat.Rgba, PixelType.UnsignedByte, array);
		pixels = ViewerFileLoader.ExpandPixelData(62006);
		// The decoded 62006 buffer stays in pixels and is reused for several pastes below, taken
		// from its columns 0, 88 and 190.
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 256, 0, 44, 256, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(pixels, 256, 0, 0, 44, 256, TextureAtlas.SpriteTransform.None, false));
		array = ViewerFileLoader.ExpandPixelData(62007);
		// Only rows 0 to 191 of this resource are used here. The PlacementPanel texture below
		// takes the remaining rows 192 to 255.
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 0, 256, 256, 192, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 0, 0, 256, 192, TextureAtlas.SpriteTransform.None, false));
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 256, 256, 44, 256, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(pixels, 256, 88, 0, 44, 256, TextureAtlas.SpriteTransform.None, false));
		array = ViewerFileLoader.ExpandPixelData(62008);
		// Mirrored: each output row is read right to left. Output pixel 0 comes from source column
		// (256 - 0 - 1) = 255, while the byte order inside each pixel is kept.
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 0, 448, 256, 120, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 0, 0, 256, 120, TextureAtlas.SpriteTransform.MirrorHorizontal, false));
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 256, 512, 44, 56, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(pixels, 256, 190, 0, 44, 56, TextureAtlas.SpriteTransform.None, false));
		// Two 65x27 pieces from column 191 at rows 155 and 182 sit next to each other, since 13 +
		// 65 = 78.
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 13, 444, 65, 27, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(pixels, 256, 191, 155, 65, 27, TextureAtlas.SpriteTransform.None, false));
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 78, 444, 65, 27, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(pixels, 256, 191, 182, 65, 27, TextureAtlas.SpriteTransform.None, false));
		array = ViewerFileLoader.ExpandPixelData(62002);
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 0, 600, 40, 40, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 0, 66, 40, 40, TextureAtlas.SpriteTransform.None, false));
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 40, 600, 34, 165, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 160, 0, 34, 165, TextureAtlas.SpriteTransform.None, false));
		array = ViewerFileLoader.ExpandPixelData(59900);
		// The two 128x128 blocks stack at x 384, so 384 + 128 reaches the texture's right edge at
		// 512. The second block comes from row 128 of its source.
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 384, 0, 128, 128, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 0, 0, 128, 128, TextureAtlas.SpriteTransform.None, false));
		array = ViewerFileLoader.ExpandPixelData(59932);
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 384, 128, 128, 128, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 0, 128, 128, 128, TextureAtlas.SpriteTransform.None, false));
		this.TextureIds.Add(TextureAtlas.TextureSlot.AttributeScreen, texture);
		array = null;
		pixels = null;
		// No wrap mode is set for this texture, so it keeps GL's default.
		GL.GenTextures(1, out texture);
		GL.BindTexture(TextureTarget.Texture2D, texture);
		GL.PixelStore(PixelStoreParameter.UnpackAlignment, 4);
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
		GL.TexImage2D<byte>(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, 512, 1024, 0, PixelFormat.Rgba, PixelType.UnsignedByte, blank512x1024);
		array = ViewerFileLoader.ExpandPixelData(62006);
		// Three 44-wide strips from columns 44, 146 and 190 of the 62006 buffer are stacked down
		// the left edge at y 0, 256 and 512.
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 0, 0, 44, 256, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 44, 0, 44, 256, TextureAtlas.SpriteTransform.None, false));
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 0, 256, 44, 256, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 146, 0, 44, 256, TextureAtlas.SpriteTransform.None, false));
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 0, 512, 44, 56, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 190, 56, 44, 56, TextureAtlas.SpriteTransform.None, false));
		array = ViewerFileLoader.ExpandPixelData(62004);
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 44, 0, 256, 256, PixelFormat.Rgba, PixelType.UnsignedByte, array);
		array = ViewerFileLoader.ExpandPixelData(62007);
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 44, 256, 256, 64, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 0, 192, 256, 64, TextureAtlas.SpriteTransform.None, false));
		array = ViewerFileLoader.ExpandPixelData(62008);
		// Rows 120 to 247 go to y 320 and rows 0 to 119 go to y 448, so the pieces meet at 320 +
		// 128 = 448 and end at 568. Unlike the AttributeScreen paste of the same rows, this copy
		// is not mirrored.
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 44, 320, 256, 128, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 0, 120, 256, 128, TextureAtlas.SpriteTransform.None, false));
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 44, 448, 256, 120, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 0, 0, 256, 120, TextureAtlas.SpriteTransform.None, false));
		array = ViewerFileLoader.ExpandPixelData(62002);
		// The full 256x256 resource is uploaded as-is at y 600, reaching y 856 of the 1024-tall
		// texture.
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 0, 600, 256, 256, PixelFormat.Rgba, PixelType.UnsignedByte, array);
		this.TextureIds.Add(TextureAtlas.TextureSlot.PlacementPanel, texture);
		array = null;
		GL.GenTextures(1, out texture);
		GL.BindTexture(TextureTarget.Texture2D, texture);
		GL.PixelStore(PixelStoreParameter.UnpackAlignment, 4);
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
		GL.TexImage2D<byte>(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, 512, 1024, 0, PixelFormat.Rgba, PixelType.UnsignedByte, blank512x1024);
		array = ViewerFileLoader.ExpandPixelData(62010);
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 0, 0, 256, 256, PixelFormat.Rgba, PixelType.UnsignedByte, array);
		array = ViewerFileLoader.ExpandPixelData(62011);
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 0, 256, 256, 256, PixelFormat.Rgba, PixelType.UnsignedByte, array);
		array = ViewerFileLoader.ExpandPixelData(62012);
		// Two 44-wide strips from columns 0 and 44 fill x 256 to 300, the same right edge that the
		// 168-wide piece at x 132 reaches, since 132 + 168 = 300.
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 256, 0, 44, 256, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 0, 0, 44, 256, TextureAtlas.SpriteTransform.None, false));
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 256, 256, 44, 256, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 44, 0, 44, 256, TextureAtlas.SpriteTransform.None, false));
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 132, 512, 168, 76, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 88, 0, 168, 76, TextureAtlas.SpriteTransform.None, false));
		// A 44x76 piece from column 212, row 76 goes to y 436, so it ends exactly at y 512 where
		// the next block starts.
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 256, 436, 44, 76, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 212, 76, 44, 76, TextureAtlas.SpriteTransform.None, false));
		array = ViewerFileLoader.ExpandPixelData(62013);
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 0, 600, 256, 256, PixelFormat.Rgba, PixelType.UnsignedByte, array);
		array = ViewerFileLoader.ExpandPixelData(62002);
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 256, 600, 40, 40, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 0, 66, 40, 40, TextureAtlas.SpriteTransform.None, false));
		this.TextureIds.Add(TextureAtlas.TextureSlot.Interface, texture);
		array = null;
		GL.GenTextures(1, out texture);
		GL.BindTexture(TextureTarget.Texture2D, texture);
		GL.PixelStore(PixelStoreParameter.UnpackAlignment, 4);
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
		GL.TexImage2D<byte>(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, 512, 1024, 0, PixelFormat.Rgba, PixelType.UnsignedByte, blank512x1024);
		array = ViewerFileLoader.ExpandPixelData(62500);
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 0, 0, 256, 256, PixelFormat.Rgba, PixelType.UnsignedByte, array);
		array = ViewerFileLoader.ExpandPixelData(62501);
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 0, 256, 256, 256, PixelFormat.Rgba, PixelType.UnsignedByte, array);
		array = ViewerFileLoader.ExpandPixelData(62502);
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 256, 0, 44, 256, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 0, 0, 44, 256, TextureAtlas.SpriteTransform.None, false));
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 256, 256, 44, 256, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 44, 0, 44, 256, TextureAtlas.SpriteTransform.None, false));
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 132, 512, 168, 71, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 88, 0, 168, 71, TextureAtlas.SpriteTransform.None, false));
		// The 168x109 block starts at row 71 of the source, directly below the 71-row piece pasted
		// just before it, and ends at row 180.
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 0, 600, 168, 109, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 88, 71, 168, 109, TextureAtlas.SpriteTransform.None, false));
		this.TextureIds.Add(TextureAtlas.TextureSlot.PlacementScreen, texture);
		array = null;
		GL.GenTextures(1, out texture);
		GL.BindTexture(TextureTarget.Texture2D, texture);
		GL.PixelStore(PixelStoreParameter.UnpackAlignment, 4);
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
		GL.TexImage2D<byte>(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, 512, 1024, 0, PixelFormat.Rgba, PixelType.UnsignedByte, blank512x1024);
		array = ViewerFileLoader.ExpandPixelData(62020);
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 0, 0, 256, 59, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 0, 0, 256, 59, TextureAtlas.SpriteTransform.None, false));
		// Uses the source's bottom-left 44x59 corner, rows 197 to 255.
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 256, 0, 44, 59, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 0, 197, 44, 59, TextureAtlas.SpriteTransform.None, false));
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 280, 59, 20, 197, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 190, 59, 20, 197, TextureAtlas.SpriteTransform.None, false));
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 280, 256, 20, 188, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 210, 59, 20, 188, TextureAtlas.SpriteTransform.None, false));
		// This block starts at y 444, which is exactly where the five repeated 77-row bands below
		// end: 59 + 5*77 = 444.
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 0, 444, 190, 137, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 0, 59, 190, 137, TextureAtlas.SpriteTransform.None, false));
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 190, 444, 110, 40, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 44, 216, 110, 40, TextureAtlas.SpriteTransform.None, false));
		array = ViewerFileLoader.ExpandPixelData(62021);
		// Extracted once and uploaded five times, stepping down by 77 rows from y 59.
		pixels = TextureAtlas.ExtractRegion(array, 256, 0, 0, 256, 77, TextureAtlas.SpriteTransform.None, false);
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 0, 59, 256, 77, PixelFormat.Rgba, PixelType.UnsignedByte, pixels);
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 0, 136, 256, 77, PixelFormat.Rgba, PixelType.UnsignedByte, pixels);
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 0, 213, 256, 77, PixelFormat.Rgba, PixelType.UnsignedByte, pixels);
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 0, 290, 256, 77, PixelFormat.Rgba, PixelType.UnsignedByte, pixels);
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 0, 367, 256, 77, PixelFormat.Rgba, PixelType.UnsignedByte, pixels);
		// A 24x77 piece repeated along x 256, ending at x 280 where the 20-wide strips from the
		// first resource begin; 280 + 20 = 300.
		pixels = TextureAtlas.ExtractRegion(array, 256, 0, 77, 24, 77, TextureAtlas.SpriteTransform.None, false);
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 256, 59, 24, 77, PixelFormat.Rgba, PixelType.UnsignedByte, pixels);
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 256, 136, 24, 77, PixelFormat.Rgba, PixelType.UnsignedByte, pixels);
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 256, 213, 24, 77, PixelFormat.Rgba, PixelType.UnsignedByte, pixels);
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 256, 290, 24, 77, PixelFormat.Rgba, PixelType.UnsignedByte, pixels);
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 256, 367, 24, 77, PixelFormat.Rgba, PixelType.UnsignedByte, pixels);
		this.TextureIds.Add(TextureAtlas.TextureSlot.NewWinBMes02, texture);
		array = null;
		pixels = null;
		GL.GenTextures(1, out texture);
		GL.BindTexture(TextureTarget.Texture2D, texture);
		GL.PixelStore(PixelStoreParameter.UnpackAlignment, 4);
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)TextureWrapMode.ClampToEdge);
		GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)TextureWrapMode.ClampToEdge);
		// Hud layout: three 256x256 resources fill the top two quadrants and the bottom-right
		// quadrant. The bottom-left quadrant at (0,256) stays blank for LoadCursorTexture to fill.
		GL.TexImage2D<byte>(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, 512, 512, 0, PixelFormat.Rgba, PixelType.UnsignedByte, blank512);
		array = ViewerFileLoader.ExpandPixelData(62000);
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 0, 0, 256, 256, PixelFormat.Rgba, PixelType.UnsignedByte, array);
		array = ViewerFileLoader.ExpandPixelData(62001);
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 256, 0, 256, 256, PixelFormat.Rgba, PixelType.UnsignedByte, array);
		array = ViewerFileLoader.ExpandPixelData(62200);
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 256, 256, 256, 256, PixelFormat.Rgba, PixelType.UnsignedByte, array);
		array = ViewerFileLoader.ExpandPixelData(62002);
		// These small pieces land inside the bottom-right quadrant written just before, so they
		// replace those texels. Swapping the order would hide them. 478 + 33 = 511 and 356 + 156 =
		// 512 keep them within the texture.
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 478, 328, 33, 33, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 0, 33, 33, 33, TextureAtlas.SpriteTransform.None, false));
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 356, 373, 156, 66, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 0, 0, 156, 66, TextureAtlas.SpriteTransform.None, false));
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 458, 328, 18, 30, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 0, 133, 18, 30, TextureAtlas.SpriteTransform.None, false));
		array = ViewerFileLoader.ExpandPixelData(61499);
		// A 14x14 piece pasted into the very bottom-right corner, since 498 + 14 = 512.
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 498, 498, 14, 14, PixelFormat.Rgba, PixelType.UnsignedByte, TextureAtlas.ExtractRegion(array, 256, 0, 0, 14, 14, TextureAtlas.SpriteTransform.None, false));
		this.TextureIds.Add(TextureAtlas.TextureSlot.Hud, texture);
		array = null;
		pixels = null;
	}

	/// <summary>
	/// Returns false when the file is missing or is not exactly 16x16, and true after both uploads.
	/// It goes through Display.GetTextureAtlas() rather than an instance. The indexer throws
	/// KeyNotFoundException if the PaletteTest or ColorPalette slots are not loaded yet, so
	/// LoadAtlasTextures must run first.
	/// </summary>
	public static bool LoadIconBitmap()
	{
		if (!System.IO.File.Exists(StringDecoder.LookupString(-1118842511)))
		{
			return false;
		}
		System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(StringDecoder.LookupString(-1118842511));
		if (bitmap.Width != 16 || bitmap.Height != 16)
		{
			// Disposed before returning false, so the open file handle is not left to the
			// finalizer.
			bitmap.Dispose();
			return false;
		}
		System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height);
		System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
		// The upload below writes to whichever texture is bound, so this bind selects PaletteTest.
		GL.BindTexture(TextureTarget.Texture2D, Display.GetTextureAtlas().TextureIds[TextureAtlas.TextureSlot.PaletteTest]);
		// Scan0 is uploaded as 16 rows of 64 bytes in BGRA order; locking as 32-bit ARGB converts
		// any file format to that layout.
		GL.TexSubImage2D(TextureTarget.Texture2D, 0, 0, 0, 16, 16, OpenTK.Graphics.OpenGL.PixelFormat.Bgra, PixelType.UnsignedByte, bitmapData.Scan0);
		// 1024 bytes = 256 pixels times 4 bytes, one entry per pixel in row order.
		byte[] array = new byte[1024];
		// Copies exactly 16*16*4 = 1024 bytes, the same 32-bit, 64-byte-stride layout the upload
		// above uses.
		System.Runtime.InteropServices.Marshal.Copy(bitmapData.Scan0, array, 0, 1024);
		// Unlocked only after both the upload and the copy have read Scan0; that pointer is not
		// valid after UnlockBits.
		bitmap.UnlockBits(bitmapData);
		bitmap.Dispose();
		GL.BindTexture(TextureTarget.Texture2D, Display.GetTextureAtlas().TextureIds[TextureAtlas.TextureSlot.ColorPalette]);
		// Pixel i becomes a swatch at column i % 16 and row i / 16 with a 10-pixel pitch. A 9x9
		// swatch leaves a 1-pixel gap. For example, i = 37 gives column 5 and row 2, so the swatch
		// covers x 50 to 58 and y 20 to 28.
		for (int i = 0; i < 256; i++)
		{
			// 324 = 81 texels times 4 bytes; 81 = 9*9, one swatch.
			byte[] pixels = new byte[324];
			for (int j = 0; j < 81; j++)
			{
				// Repeats pixel i's four bytes into every texel, making a solid swatch in the same
				// BGRA order as the upload above.
				System.Array.Copy(array, i * 4, pixels, j * 4, 4);
			}
			GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, i % 16 * 10, i / 16 * 10, 9, 9, OpenTK.Graphics.OpenGL.PixelFormat.Bgra, PixelType.UnsignedByte, pixels);
		}
		return true;
	}

	/// <summary>
	/// Binds the Hud slot, picks a resource for the host's current tool and uploads it as-is as a
	/// 256x256 block at (0,256), the quadrant LoadAtlasTextures leaves blank. A tool not listed
	/// keeps resourceId 0, and that value is still passed on. A null result leaves the quadrant
	/// unchanged.
	/// </summary>
	public void LoadCursorTexture()
	{
		RenderState.BindTexture(TextureAtlas.TextureSlot.Hud);
		int resourceId = 0;
		switch (AppContext.GetInstance().GetHost().Tool)
		{
		case EditTool.Tool1:
			resourceId = 61002;
			break;
		case EditTool.Tool2:
			resourceId = 61006;
			break;
		case EditTool.Tool3:
			resourceId = 61019;
			break;
		case EditTool.Tool6:
			resourceId = 61001;
			break;
		case EditTool.Tool7:
			resourceId = 61003;
			break;
		case EditTool.Tool11:
			resourceId = 61004;
			break;
		case EditTool.Tool12:
			resourceId = 61005;
			break;
		case EditTool.Tool13:
			resourceId = 61008;
			break;
		case EditTool.Tool14:
			resourceId = 61007;
			break;
		case EditTool.Tool16:
			resourceId = 61015;
			break;
		case EditTool.Tool17:
			resourceId = 61014;
			break;
		case EditTool.Tool21:
			resourceId = 61020;
			break;
		case EditTool.Tool22:
			resourceId = 61021;
			break;
		case EditTool.Tool24:
			resourceId = 61023;
			break;
		case EditTool.Tool23:
			resourceId = 61022;
			break;
		case EditTool.Tool31:
			resourceId = 61011;
			break;
		case EditTool.Tool36:
			resourceId = 61009;
			break;
		case EditTool.Tool37:
			resourceId = 61010;
			break;
		case EditTool.Tool38:
			resourceId = 61016;
			break;
		case EditTool.Tool41:
			resourceId = 61017;
			break;
		// Grouped cases share one resource, so these tools show the same image.
		case EditTool.Tool46:
		case EditTool.Tool47:
			resourceId = 61012;
			break;
		case EditTool.Tool48:
			resourceId = 61028;
			break;
		case EditTool.Tool51:
		case EditTool.Tool52:
			resourceId = 61013;
			break;
		case EditTool.Tool53:
			resourceId = 61027;
			break;
		case EditTool.Tool56:
			resourceId = 61018;
			break;
		case EditTool.Tool61:
		case EditTool.Tool62:
			resourceId = 61026;
			break;
		case EditTool.Tool63:
			resourceId = 61029;
			break;
		case EditTool.Tool64:
			resourceId = 61032;
			break;
		case EditTool.Tool66:
			resourceId = 61024;
			break;
		case EditTool.Tool67:
			resourceId = 61025;
			break;
		case EditTool.Tool68:
		case EditTool.Tool71:
			resourceId = 61033;
			break;
		case EditTool.Tool72:
			resourceId = 61035;
			break;
		}
		byte[] array = ViewerFileLoader.ExpandPixelData(resourceId);
		if (array == null)
		{
			return;
		}
		// Uploaded without ExtractRegion, so the decoded buffer is read as 256*256*4 tightly
		// packed bytes in its own byte order.
		GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, 0, 256, 256, 256, PixelFormat.Rgba, PixelType.UnsignedByte, array);
	}

	/// <summary>
	/// Copies the rectangle whose top-left is (x, y) from a source whose rows are widthInPixel*4
	/// bytes long. The source byte for output row r and row byte b is (y + r)*widthInPixel*4 + x*4
	/// + b. No bounds are checked here, so a rectangle past the source's end throws
	/// IndexOutOfRangeException.
	/// </summary>
	public static byte[] ExtractRegion(byte[] array, int widthInPixel, int x, int y, int width, int height, TextureAtlas.SpriteTransform texType, bool safeMode)
	{
		// Output is always tightly packed RGBA, width*height*4 bytes. For a transform value other
		// than None, FlipVertical or MirrorHorizontal the buffer is returned all zero, and
		// MirrorHorizontal ignores safeMode.
		byte[] region = new byte[width * height * 4];
		if (texType == TextureAtlas.SpriteTransform.None)
		{
			if (safeMode)
			{
				for (int i = 0; i < height; i++)
				{
					for (int j = 0; j < width * 4; j++)
					{
						// Example: for b = 0 the read index gains 2 and for b = 2 it loses 2.
						// Output pixel bytes therefore come from source bytes 2, 1, 0, 3, swapping
						// the first and third channels.
						region[j + i * width * 4] = array[x * 4 + j + TextureAtlas.SwapOffsets[j % 4] + (y + i) * widthInPixel * 4];
					}
				}
			}
			else
			{
				for (int k = 0; k < height; k++)
				{
					for (int l = 0; l < width * 4; l++)
					{
						// Plain byte-for-byte row copy. With x = 0 and width equal to
						// widthInPixel, this reproduces the source rows unchanged.
						region[l + k * width * 4] = array[x * 4 + l + (y + k) * widthInPixel * 4];
					}
				}
			}
		}
		else if (texType == TextureAtlas.SpriteTransform.MirrorHorizontal)
		{
			for (int m = 0; m < height; m++)
			{
				for (int n = 0; n < width * 4; n++)
				{
					// n / 4 is the output pixel and n % 4 its channel. The read takes pixel (width
					// - n/4 - 1) with the same channel, so pixel order reverses while channels
					// stay in place. With width 256, output pixel 0 reads source pixel 255.
					region[n + m * width * 4] = array[x * 4 + ((width - n / 4 - 1) * 4 + n % 4) + (y + m) * widthInPixel * 4];
				}
			}
		}
		else if (texType == TextureAtlas.SpriteTransform.FlipVertical)
		{
			if (safeMode)
			{
				for (int row = 0; row < height; row++)
				{
					for (int col = 0; col < width * 4; col++)
					{
						// Output row r reads source row y + height - 1 - r, so with height 10, row
						// 0 reads y + 9. The channel swap from SwapOffsets is applied too.
						region[col + row * width * 4] = array[x * 4 + col + TextureAtlas.SwapOffsets[col % 4] + (y + (height - row - 1)) * widthInPixel * 4];
					}
				}
			}
			else
			{
				for (int rowIndex = 0; rowIndex < height; rowIndex++)
				{
					for (int colIndex = 0; colIndex < width * 4; colIndex++)
					{
						// Same vertical flip as the safe branch, without the channel swap.
						region[colIndex + rowIndex * width * 4] = array[x * 4 + colIndex + (y + (height - rowIndex - 1)) * widthInPixel * 4];
					}
				}
			}
		}
		return region;
	}

	/// <summary>
	/// Per-glyph values stored in the Glyphs table. The constructor always sets Padding to 0.125,
	/// while a default instance has Padding 0.
	/// </summary>
	public struct GlyphMetrics
	{
		public int Code;

		public int Offset;

		public float Tint;

		public float Scale;

		public float Padding;

		/// <summary>
		/// The first two parameters are stored in Code and Offset, and tint and scale are stored
		/// unchanged.
		/// </summary>
		public GlyphMetrics(int spriteId, int yOffset, float tint, float scale)
		{
			this.Code = spriteId;
			this.Offset = yOffset;
			this.Tint = tint;
			this.Scale = scale;
			this.Padding = 0.125f;
		}
	}
}
