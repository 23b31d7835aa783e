using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace Fendavio
{
	public static partial class Utl
	{
		/// <summary>
		/// Horizontal placement of a text line against TextBuilder.Position.
		/// </summary>
		public enum TextAlignment
		{
			Left,
			Center,
			Right
		}

		/// <summary>
		/// Colour presets of a TextBuilder. Every preset but Default also turns the outline on.
		/// </summary>
		public enum TextColor
		{
			Default,
			Highlight,
			Info,
			Marker,
			Outlined
		}

		/// <summary>
		/// Vertical placement of a text block against TextBuilder.Position. None, Below, Valid, Grid
		/// and Slot hang the text below Position; Above sets it on Position; Centered centres it on
		/// Position; Shadow sets it on Position like Above and draws a one-pixel drop shadow in the
		/// outline colour.
		/// </summary>
		public enum DropResult
		{
			None,
			Shadow,
			Above,
			Below,
			Centered,
			Valid,
			Grid,
			Slot
		}

		/// <summary>
		/// A text image uploaded as a GL texture. TextureId is the texture name,
		/// TextureWidth and TextureHeight the texture size in pixels, Width and Height the size of
		/// the text inside it.
		/// </summary>
		public class TextureInfo
		{
			public int TextureId;
			public int TextureWidth;
			public int TextureHeight;
			public float Width;
			public float Height;

			public TextureInfo(int textureId, int textureWidth, int textureHeight, float width, float height)
			{
				TextureId = textureId;
				TextureWidth = textureWidth;
				TextureHeight = textureHeight;
				Width = width;
				Height = height;
			}
		}

		/// <summary>
		/// One glyph of the display-list text path: its GL display list (0 until it is first drawn)
		/// and its advance width in pixels.
		/// </summary>
		public class DisplayListInfo
		{
			private int listId;
			private int width;
			private int height;

			public DisplayListInfo(int width, int height)
			{
				this.width = width;
				this.height = height;
			}

			public int GetListId() { return listId; }

			/// <summary>
			/// Advance width of the glyph in pixels.
			/// </summary>
			public int GetWidth() { return width; }

			public int GetHeight() { return height; }

			public bool IsBuilt() { return listId != 0; }

			public void SetList(int list)
			{
				listId = list;
			}
		}

		/// <summary>
		/// Style and layout of a piece of text: font, size, colours, alignment and the place it is
		/// drawn at in clip space. ScaleX/ScaleY are the size of one pixel in clip space.
		/// </summary>
		public class TextBuilder
		{
			private static Graphics measureGraphics;
			private static readonly Dictionary<string, Font> fonts = new Dictionary<string, Font>();
			private static readonly string defaultFontName = FontFamily.GenericSansSerif.Name;

			private string fontName;
			private float fontSize = 9f;
			private int style;
			private int margin;
			private Vector4 color = new Vector4(1f, 1f, 1f, 1f);
			private Vector4 outlineColor = new Vector4(0f, 0f, 0f, 1f);
			private float alpha = 1f;
			private bool shadow;
			private bool wordWrap;
			private float scaleX = 2f / 800f;
			private float scaleY = 2f / 600f;
			private TextAlignment alignment = TextAlignment.Left;
			private DropResult drop = DropResult.None;

			public Vector3 Position;
			/// <summary>Pixels the text is moved down from Position.</summary>
			public int Padding;
			/// <summary>Extra pixels between the lines of a block.</summary>
			public int LineSize;

			public TextBuilder() : this(defaultFontName)
			{
			}

			public TextBuilder(string fontName)
			{
				this.fontName = fontName;
			}

			/// <summary>
			/// Sets the Graphics that text is measured with (the main window's); until then a
			/// Graphics of a 1x1 bitmap is used.
			/// </summary>
			public static void SetMeasureGraphics(Graphics graphics)
			{
				measureGraphics = graphics;
			}

			internal static Graphics GetMeasureGraphics()
			{
				if (measureGraphics == null)
					measureGraphics = Graphics.FromImage(new Bitmap(1, 1));
				return measureGraphics;
			}

			/// <summary>Font face name.</summary>
			public string GetFontName() { return fontName; }
			public void SetFontName(string name) { fontName = name; }

			public float GetFontSize() { return fontSize; }
			public void SetFontSize(float size) { fontSize = size; }

			/// <summary>System.Drawing.FontStyle bits: 0 regular, 1 bold, 2 italic.</summary>
			public int GetStyle() { return style; }
			public void SetStyle(int fontStyle) { style = fontStyle; }

			/// <summary>Extra pixels after each character.</summary>
			public int GetMargin() { return margin; }
			public void SetMargin(int pixels) { margin = pixels; }

			public void SetColor(Vector4 rgba) { color = rgba; }
			public void SetOutlineColor(Vector4 rgba) { outlineColor = rgba; }
			public Vector4 GetOutlineColor() { return outlineColor; }

			/// <summary>Opacity the whole text is drawn with, on top of the colour's own alpha.</summary>
			public void SetAlpha(float opacity) { alpha = opacity; }

			/// <summary>The text colour with the opacity applied.</summary>
			public Vector4 GetColor() { return new Vector4(color.X, color.Y, color.Z, color.W * alpha); }

			/// <summary>Draws an outline in the outline colour around the characters.</summary>
			public void SetShadow(bool outline) { shadow = outline; }
			public bool GetShadow() { return shadow; }

			/// <summary>Breaks lines that are wider than the viewport (2 / ScaleX pixels).</summary>
			public void SetWordWrap(bool wrap) { wordWrap = wrap; }
			public bool GetWordWrap() { return wordWrap; }

			public float GetScaleX() { return scaleX; }
			public float GetScaleY() { return scaleY; }
			public void SetScaleX(float clipPerPixel) { scaleX = clipPerPixel; }
			public void SetScaleY(float clipPerPixel) { scaleY = clipPerPixel; }

			public TextAlignment GetAlignment() { return alignment; }
			public void SetAlignment(TextAlignment value) { alignment = value; }

			public DropResult GetDrop() { return drop; }
			public void SetDrop(DropResult value) { drop = value; }

			/// <summary>
			/// Applies a colour preset. Outlined keeps the colour and only turns the outline on.
			/// </summary>
			public void SetTextColor(TextColor preset)
			{
				switch (preset)
				{
					case TextColor.Default:
						color = new Vector4(1f, 1f, 1f, 1f);
						break;
					case TextColor.Highlight:
						color = new Vector4(1f, 0.85f, 0.3f, 1f);
						break;
					case TextColor.Info:
						color = new Vector4(0.55f, 0.85f, 1f, 1f);
						break;
					case TextColor.Marker:
						color = new Vector4(1f, 1f, 0.6f, 1f);
						break;
				}
				shadow = preset != TextColor.Default;
			}

			internal Font CreateFont()
			{
				return CreateFont(fontSize);
			}

			/// <summary>
			/// The font of this style at the given pixel size. Fonts are made once and shared, so
			/// callers must not dispose them.
			/// </summary>
			internal Font CreateFont(float size)
			{
				string key = fontName + "|" + size.ToString(System.Globalization.CultureInfo.InvariantCulture) + "|" + style;
				Font font;
				if (!fonts.TryGetValue(key, out font))
				{
					font = new Font(fontName, Math.Max(1f, size), (FontStyle)style, GraphicsUnit.Pixel);
					fonts[key] = font;
				}
				return font;
			}

			/// <summary>
			/// Key of everything that changes the pixels of a text texture. Opacity is left out:
			/// it is applied when the texture is drawn.
			/// </summary>
			internal string GetTextureKey()
			{
				return fontName + "|" + fontSize.ToString(System.Globalization.CultureInfo.InvariantCulture) + "|" + style + "|" + margin + "|" + LineSize + "|"
					+ ColorKey(new Vector4(color.X, color.Y, color.Z, 1f)) + "|" + (shadow ? ColorKey(outlineColor) : "-") + "|" + (drop == DropResult.Shadow ? ColorKey(outlineColor) : "-")
					+ "|" + (wordWrap ? ((int)(2f / scaleX)).ToString() : "-") + "|";
			}

			private static string ColorKey(Vector4 c)
			{
				return ((int)(c.X * 255f)).ToString() + "," + ((int)(c.Y * 255f)).ToString() + "," + ((int)(c.Z * 255f)).ToString() + "," + ((int)(c.W * 255f)).ToString();
			}

			/// <summary>
			/// Key prefix of the glyphs in a display-list table: font name and whole pixel size.
			/// The table also holds the line height under prefix + "$".
			/// </summary>
			internal string GetGlyphPrefix()
			{
				return GetFontName() + ((int)GetFontSize()).ToString();
			}
		}
	}
}
