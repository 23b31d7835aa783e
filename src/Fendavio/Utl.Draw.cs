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
		/// Blank pixels around a text block, room for the outline and the drop shadow.
		/// </summary>
		internal const int TextBorder = 1;

		private static readonly Dictionary<string, int> charAdvances = new Dictionary<string, int>();
		private static readonly Dictionary<string, DisplayListInfo> dollarGlyphs = new Dictionary<string, DisplayListInfo>();

		/// <summary>
		/// Advance width of one character in whole pixels, measured once per font.
		/// </summary>
		internal static int CharAdvance(Font font, char c)
		{
			string key = font.Name + "|" + font.Size.ToString(System.Globalization.CultureInfo.InvariantCulture) + "|" + (int)font.Style + "|" + c;
			int width;
			if (charAdvances.TryGetValue(key, out width)) return width;
			using (StringFormat format = (StringFormat)StringFormat.GenericTypographic.Clone())
			{
				format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
				width = (int)Math.Ceiling(TextBuilder.GetMeasureGraphics().MeasureString(c.ToString(), font, PointF.Empty, format).Width);
			}
			charAdvances[key] = width;
			return width;
		}

		/// <summary>
		/// Width of a line: every character's advance plus the builder's margin after it.
		/// </summary>
		internal static int LineWidth(string line, TextBuilder builder, Font font)
		{
			int width = 0;
			foreach (char c in line) width += CharAdvance(font, c) + builder.GetMargin();
			return width;
		}

		/// <summary>
		/// Splits the text at line breaks and, with word wrap on, at the last space that keeps a
		/// line within the viewport width (2 / ScaleX pixels). A word longer than that stays whole.
		/// </summary>
		internal static List<string> SplitLines(string text, TextBuilder builder, Font font)
		{
			List<string> lines = new List<string>();
			foreach (string line in text.Replace("\r\n", "\n").Split('\n'))
			{
				if (!builder.GetWordWrap())
				{
					lines.Add(line);
					continue;
				}
				int limit = (int)(2f / builder.GetScaleX()) - 2 * TextBorder;
				string current = string.Empty;
				foreach (string word in line.Split(' '))
				{
					string candidate = current == string.Empty ? word : current + " " + word;
					if (current != string.Empty && LineWidth(candidate, builder, font) > limit)
					{
						lines.Add(current);
						current = word;
					}
					else current = candidate;
				}
				lines.Add(current);
			}
			return lines;
		}

		/// <summary>
		/// Size in pixels of the text block as DrawText draws it, border included.
		/// </summary>
		public static Size MeasureText(string text, TextBuilder builder)
		{
			Font font = builder.CreateFont();
			List<string> lines = SplitLines(text, builder, font);
			int width = 0;
			foreach (string line in lines) width = Math.Max(width, LineWidth(line, builder, font));
			int height = lines.Count * font.Height + (lines.Count - 1) * builder.LineSize;
			return new Size(width + 2 * TextBorder, height + 2 * TextBorder);
		}

		/// <summary>
		/// Draws the text with the builder's style at its Position, from a texture made once per
		/// style and text and kept in the cache. Returns the width of the text in pixels. With
		/// measureOnly nothing is made or drawn.
		/// </summary>
		public static int DrawText(string text, TextBuilder builder, Dictionary<string, TextureInfo> textures, bool measureOnly = false)
		{
			if (string.IsNullOrEmpty(text)) return 0;
			if (measureOnly) return MeasureText(text, builder).Width - 2 * TextBorder;
			string key = builder.GetTextureKey() + text;
			TextureInfo info;
			if (!textures.TryGetValue(key, out info))
			{
				info = CreateTextTexture(text, builder, 1);
				textures[key] = info;
			}
			DrawTextTexture(info, builder);
			return (int)info.Width - 2 * TextBorder;
		}

		/// <summary>
		/// Draws the lines as one block, one line under the other.
		/// </summary>
		public static int DrawText(string[] lines, TextBuilder builder, Dictionary<string, TextureInfo> textures)
		{
			return DrawText(string.Join("\n", lines), builder, textures);
		}

		/// <summary>
		/// Makes (or finds) the texture of a button caption: three copies of the text stacked
		/// downwards, for the normal, hover and pressed looks. Width and Height are those of one
		/// copy. It is kept under the font-size/style key plus the text, the key MessageButtonsDialog
		/// reads a caption's height by.
		/// </summary>
		public static TextureInfo BuildTextTexture(string text, TextBuilder builder, Dictionary<string, TextureInfo> textures)
		{
			string key = string.Format(StringDecoder.LookupString(-1118859227), builder.GetFontSize(), builder.GetStyle()) + text;
			TextureInfo info;
			if (textures.TryGetValue(key, out info))
			{
				if (info.TextureHeight >= info.Height * 3) return info;
				GL.DeleteTexture(info.TextureId);
			}
			info = CreateTextTexture(text, builder, 3);
			textures[key] = info;
			return info;
		}

		/// <summary>
		/// Renders the text block into a bitmap with GDI+ and uploads it. Copy 0 has the builder's
		/// colour, copy 1 that colour lightened halfway to white, copy 2 the Highlight colour.
		/// </summary>
		private static TextureInfo CreateTextTexture(string text, TextBuilder builder, int copies)
		{
			Font font = builder.CreateFont();
			List<string> lines = SplitLines(text, builder, font);
			Size size = MeasureText(text, builder);
			int textureWidth = NextPowerOfTwo(size.Width), textureHeight = NextPowerOfTwo(size.Height * copies);
			using (Bitmap bitmap = new Bitmap(textureWidth, textureHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					g.Clear(Color.Transparent);
					g.TextRenderingHint = TextRenderingHint.AntiAlias;
					// Opacity is applied when the texture is drawn, so the fill is opaque here.
					Vector4 fill = builder.GetColor();
					Vector4 baseColor = new Vector4(fill.X, fill.Y, fill.Z, 1f);
					Vector4[] colors = new Vector4[]
					{
						baseColor,
						(baseColor + new Vector4(1f, 1f, 1f, 1f)) * 0.5f,
						new Vector4(1f, 0.85f, 0.3f, 1f)
					};
					for (int copy = 0; copy < copies; copy++)
						RenderBlock(g, lines, builder, font, size.Width, copy * size.Height, colors[copy]);
				}
				return new TextureInfo(UploadBitmap(bitmap), textureWidth, textureHeight, size.Width, size.Height);
			}
		}

		/// <summary>
		/// Draws the lines aligned inside a block of the given width: first the outline and drop
		/// shadow of every line, then the fill.
		/// </summary>
		private static void RenderBlock(Graphics g, List<string> lines, TextBuilder builder, Font font, int blockWidth, int top, Vector4 fill)
		{
			using (StringFormat format = (StringFormat)StringFormat.GenericTypographic.Clone())
			using (Brush fillBrush = new SolidBrush(ToColor(fill)))
			using (Brush outlineBrush = new SolidBrush(ToColor(builder.GetOutlineColor())))
			{
				format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
				for (int pass = 0; pass < 2; pass++)
				{
					for (int i = 0; i < lines.Count; i++)
					{
						int lineWidth = LineWidth(lines[i], builder, font);
						int x = TextBorder;
						if (builder.GetAlignment() == TextAlignment.Center) x += (blockWidth - 2 * TextBorder - lineWidth) / 2;
						else if (builder.GetAlignment() == TextAlignment.Right) x += blockWidth - 2 * TextBorder - lineWidth;
						int y = top + TextBorder + i * (font.Height + builder.LineSize);
						foreach (char c in lines[i])
						{
							string s = c.ToString();
							if (pass == 0)
							{
								if (builder.GetShadow())
									for (int dx = -1; dx <= 1; dx++)
										for (int dy = -1; dy <= 1; dy++)
											if (dx != 0 || dy != 0) g.DrawString(s, font, outlineBrush, x + dx, y + dy, format);
								if (builder.GetDrop() == DropResult.Shadow) g.DrawString(s, font, outlineBrush, x + 1, y + 1, format);
							}
							else g.DrawString(s, font, fillBrush, x, y, format);
							x += CharAdvance(font, c) + builder.GetMargin();
						}
					}
				}
			}
		}

		private static Color ToColor(Vector4 c)
		{
			return Color.FromArgb(ToByte(c.W), ToByte(c.X), ToByte(c.Y), ToByte(c.Z));
		}

		private static int ToByte(float v)
		{
			return (int)(Math.Max(0f, Math.Min(1f, v)) * 255f + 0.5f);
		}

		internal static int NextPowerOfTwo(int value)
		{
			int result = 1;
			while (result < value) result <<= 1;
			return result;
		}

		private static int UploadBitmap(Bitmap bitmap)
		{
			int texture = GL.GenTexture();
			GL.BindTexture(TextureTarget.Texture2D, texture);
			BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, bitmap.Width, bitmap.Height, 0, OpenTK.Graphics.OpenGL.PixelFormat.Bgra, PixelType.UnsignedByte, data.Scan0);
			bitmap.UnlockBits(data);
			GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Nearest);
			GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Nearest);
			return texture;
		}

		/// <summary>
		/// Horizontal offset in pixels of the block's left edge from Position.
		/// </summary>
		internal static float AlignOffset(TextBuilder builder, float width)
		{
			switch (builder.GetAlignment())
			{
				case TextAlignment.Center: return -width / 2f;
				case TextAlignment.Right: return -width;
			}
			return 0f;
		}

		/// <summary>
		/// Vertical offset in pixels (upwards) of the block's top edge from Position.
		/// </summary>
		internal static float DropOffset(TextBuilder builder, float height)
		{
			switch (builder.GetDrop())
			{
				case DropResult.Above:
				case DropResult.Shadow:
					return height;
				case DropResult.Centered:
					return height / 2f;
			}
			return -builder.Padding;
		}

		/// <summary>
		/// Switches texturing on and, where the caller left GL_REPLACE, modulates by the given
		/// colour. A caller that set its own texture environment keeps its tint.
		/// </summary>
		private static int BeginTextDraw(Vector4 rgba, out bool textureWasOff)
		{
			textureWasOff = !GL.IsEnabled(EnableCap.Texture2D);
			if (textureWasOff) GL.Enable(EnableCap.Texture2D);
			int mode;
			GL.GetTexEnv(TextureEnvTarget.TextureEnv, TextureEnvParameter.TextureEnvMode, out mode);
			if (mode == (int)TextureEnvMode.Replace)
			{
				GL.TexEnv(TextureEnvTarget.TextureEnv, TextureEnvParameter.TextureEnvMode, (int)TextureEnvMode.Modulate);
				GL.Color4(rgba.X, rgba.Y, rgba.Z, rgba.W);
			}
			return mode;
		}

		private static void EndTextDraw(int mode, bool textureWasOff)
		{
			if (mode == (int)TextureEnvMode.Replace)
			{
				GL.Color4(1f, 1f, 1f, 1f);
				GL.TexEnv(TextureEnvTarget.TextureEnv, TextureEnvParameter.TextureEnvMode, (int)TextureEnvMode.Replace);
			}
			if (textureWasOff) GL.Disable(EnableCap.Texture2D);
		}

		private static void DrawTextTexture(TextureInfo info, TextBuilder builder)
		{
			float sx = builder.GetScaleX(), sy = builder.GetScaleY();
			float left = builder.Position.X + AlignOffset(builder, info.Width) * sx;
			float top = builder.Position.Y + DropOffset(builder, info.Height) * sy;
			float right = left + info.Width * sx, bottom = top - info.Height * sy;
			float u = info.Width / info.TextureWidth, v = info.Height / info.TextureHeight;
			bool textureWasOff;
			int mode = BeginTextDraw(new Vector4(1f, 1f, 1f, builder.GetColor().W), out textureWasOff);
			RenderState.BindGlTexture(info.TextureId);
			GL.Begin(PrimitiveType.Quads);
			GL.TexCoord2(0f, 0f);
			GL.Vertex2(left, top);
			GL.TexCoord2(u, 0f);
			GL.Vertex2(right, top);
			GL.TexCoord2(u, v);
			GL.Vertex2(right, bottom);
			GL.TexCoord2(0f, v);
			GL.Vertex2(left, bottom);
			GL.End();
			EndTextDraw(mode, textureWasOff);
		}

		/// <summary>
		/// Draws the text glyph by glyph from the display-list table, where each character of a
		/// font and size has its own list, and returns the width in pixels. The table also gets the
		/// line height under prefix + "$". With measureOnly the widths are recorded and nothing is
		/// drawn, so no GL context is needed.
		/// </summary>
		public static int DrawDisplayListText(string text, TextBuilder builder, Hashtable lists, bool measureOnly)
		{
			if (string.IsNullOrEmpty(text)) return 0;
			string prefix = builder.GetGlyphPrefix();
			Font font = builder.CreateFont((int)builder.GetFontSize());
			if (!(lists[prefix + "$"] is int)) lists[prefix + "$"] = font.Height;
			int lineHeight = (int)lists[prefix + "$"];
			DisplayListInfo[] glyphs = new DisplayListInfo[text.Length];
			int width = 0;
			for (int i = 0; i < text.Length; i++)
			{
				glyphs[i] = FindGlyph(lists, prefix, text[i]);
				if (glyphs[i] == null)
				{
					glyphs[i] = new DisplayListInfo(CharAdvance(font, text[i]), lineHeight);
					StoreGlyph(lists, prefix, text[i], glyphs[i]);
				}
				width += glyphs[i].GetWidth() + builder.GetMargin();
			}
			if (measureOnly) return width;

			for (int i = 0; i < text.Length; i++)
				if (!glyphs[i].IsBuilt()) BuildGlyph(glyphs[i], text[i], font);

			float sx = builder.GetScaleX(), sy = builder.GetScaleY();
			Vector4 color = builder.GetColor();
			bool textureWasOff;
			int mode = BeginTextDraw(color, out textureWasOff);
			GL.PushMatrix();
			GL.Translate(builder.Position.X + AlignOffset(builder, width) * sx, builder.Position.Y + DropOffset(builder, lineHeight) * sy, 0f);
			GL.Scale(sx, sy, 1f);
			if (mode == (int)TextureEnvMode.Replace)
			{
				Vector4 outline = builder.GetOutlineColor();
				GL.Color4(outline.X, outline.Y, outline.Z, outline.W * color.W);
				if (builder.GetShadow())
					for (int dx = -1; dx <= 1; dx++)
						for (int dy = -1; dy <= 1; dy++)
							if (dx != 0 || dy != 0) CallGlyphs(glyphs, builder, dx, dy);
				if (builder.GetDrop() == DropResult.Shadow) CallGlyphs(glyphs, builder, 1, -1);
				GL.Color4(color.X, color.Y, color.Z, color.W);
			}
			CallGlyphs(glyphs, builder, 0, 0);
			GL.PopMatrix();
			EndTextDraw(mode, textureWasOff);
			return width;
		}

		/// <summary>
		/// The '$' glyph is kept apart, because prefix + "$" holds the line height.
		/// </summary>
		private static DisplayListInfo FindGlyph(Hashtable lists, string prefix, char c)
		{
			if (c == '$')
			{
				DisplayListInfo glyph;
				dollarGlyphs.TryGetValue(prefix, out glyph);
				return glyph;
			}
			return lists[prefix + c.ToString()] as DisplayListInfo;
		}

		private static void StoreGlyph(Hashtable lists, string prefix, char c, DisplayListInfo glyph)
		{
			if (c == '$') dollarGlyphs[prefix] = glyph;
			else lists[prefix + c.ToString()] = glyph;
		}

		private static void CallGlyphs(DisplayListInfo[] glyphs, TextBuilder builder, float dx, float dy)
		{
			GL.PushMatrix();
			GL.Translate(dx, dy, 0f);
			foreach (DisplayListInfo glyph in glyphs)
			{
				GL.CallList(glyph.GetListId());
				GL.Translate(glyph.GetWidth() + builder.GetMargin(), 0f, 0f);
			}
			GL.PopMatrix();
		}

		/// <summary>
		/// Renders one white character into a texture and compiles a list that draws it as a quad
		/// hanging down from the origin, in pixels.
		/// </summary>
		private static void BuildGlyph(DisplayListInfo glyph, char c, Font font)
		{
			int width = glyph.GetWidth() + 2, height = glyph.GetHeight();
			int textureWidth = NextPowerOfTwo(width), textureHeight = NextPowerOfTwo(height);
			int texture;
			using (Bitmap bitmap = new Bitmap(textureWidth, textureHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
				using (StringFormat format = (StringFormat)StringFormat.GenericTypographic.Clone())
				{
					g.Clear(Color.Transparent);
					g.TextRenderingHint = TextRenderingHint.AntiAlias;
					g.DrawString(c.ToString(), font, Brushes.White, 0f, 0f, format);
				}
				texture = UploadBitmap(bitmap);
			}
			float u = (float)width / textureWidth, v = (float)height / textureHeight;
			int list = GL.GenLists(1);
			GL.NewList(list, ListMode.Compile);
			GL.BindTexture(TextureTarget.Texture2D, texture);
			GL.Begin(PrimitiveType.Quads);
			GL.TexCoord2(0f, 0f);
			GL.Vertex2(0f, 0f);
			GL.TexCoord2(u, 0f);
			GL.Vertex2((float)width, 0f);
			GL.TexCoord2(u, v);
			GL.Vertex2((float)width, (float)-height);
			GL.TexCoord2(0f, v);
			GL.Vertex2(0f, (float)-height);
			GL.End();
			GL.EndList();
			glyph.SetList(list);
		}
	}
}
