public sealed partial class TextureAtlas
{
	/// <summary>
	/// Key of an atlas texture in TextureIds. The values are the slots LoadAtlasTextures fills
	/// (TextureIds.Add(slot, ...)); each name is the screen that draws from that
	/// texture, matched by the texture's size and the regions the screen reads from it.
	/// </summary>
	public enum TextureSlot
	{
		/// <summary>512x512 panel from resource 62100, drawn behind the model preview.</summary>
		Default = 0,
		/// <summary>512x512 panel drawn instead of Default in the blacksmith state; 0 when absent.</summary>
		Blacksmith = 1,
		/// <summary>256x256 login panel image (resource 62101).</summary>
		LoginPanel = 2,
		/// <summary>512x1024 sheet with the page tabs at rows 838-855.</summary>
		PlacementPanel = 3,
		/// <summary>512x1024 sheet with the back button at (256, 600).</summary>
		Interface = 4,
		/// <summary>512x1024 sheet (resources 62500-62502).</summary>
		PlacementScreen = 5,
		/// <summary>512x1024 sheet with the increase buttons at (40, 600).</summary>
		AttributeScreen = 6,
		/// <summary>512x512 editor background, 351x301 used.</summary>
		EditorBackground = 7,
		/// <summary>16x16 palette image the editor paints and LoadIconBitmap loads.</summary>
		PaletteTest = 8,
		/// <summary>The same 16x16 painted image, drawn as the icon beside the session's tag.</summary>
		TagIcon = PaletteTest,
		/// <summary>256x256 enlarged view of the palette, 9x9 cells on a 10-pixel pitch.</summary>
		ColorPalette = 9,
		/// <summary>512x512 HUD sheet; its lower half holds the current area's cursor artwork.</summary>
		Hud = 10,
		/// <summary>512x1024 message window sheet (resources 62020, 62021).</summary>
		NewWinBMes02 = 11
	}

	/// <summary>
	/// How ExtractRegion copies a region: as it is, flipped top to bottom, or mirrored left to
	/// right.
	/// </summary>
	public enum SpriteTransform
	{
		None = 0,
		FlipVertical = 2,
		MirrorHorizontal = 3
	}

	/// <summary>
	/// Second argument of BindTextureHandle; BindTextureHandle does not read it.
	/// </summary>
	public enum TextureHandle
	{
		None = 0
	}
}
