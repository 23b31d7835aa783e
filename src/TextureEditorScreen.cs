/*
 * Palette editor panel. A 16 by 16 picker grid (PixelBounds) selects an entry of the loaded
 * palette table. Painting on the larger grid (PaletteBounds) writes that colour into the
 * paletteData byte copy and into two GL textures: the 16 by 16 PaletteTest texture and the
 * scaled-up ColorPalette texture. Left clicks and drags go to SelectPixel or PaintCell only while
 * the panel is enabled. OnResize turns the pixel rectangles into clip-space rectangles, which
 * OnRender then draws. Save reads PaletteTest back into a BMP file and stores the name in the
 * session; Reload calls TextureAtlas.LoadIconBitmap and blanks both textures if that call fails.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using static Fendavio.Utl;
using static Fendavio.Utl.ImeTextBox;
using OpenTK.Graphics.OpenGL;

public sealed class TextureEditorScreen : DialogScreen
{
    /// <summary>
    /// Always rebuilt from palette[selectedIndex], so it holds the ARGB of the chosen entry;
    /// OnRender fills the preview square with it.
    /// </summary>
    private System.Drawing.Color selectedColor;
    private int selectedIndex;
    /// <summary>
    /// Grid position of the chosen picker cell, kept only to place the selection outline in
    /// OnRender.
    /// </summary>
    private int selectedColumn, selectedRow;
    /// <summary>
    /// Packed ARGB ints indexed by column + row * 16 in SelectPixel, so every one of the 256 picker
    /// cells needs an entry here.
    /// </summary>
    private int[] palette;
    /// <summary>
    /// RGBA copy of the 16 by 16 painted grid, 4 bytes per cell at offset column * 4 + row * 64,
    /// giving 16 * 16 * 4 = 1024 bytes.
    /// </summary>
    byte[] paletteData;

    /// <summary>
    /// Clip-space rectangles filled by OnResize; they stay zero-sized until the first resize.
    /// </summary>
    RectangleF paletteRect;
    RectangleF previewRect;
    RectangleF defaultPaletteRect;
    public TextEditor PaletteNameEditor;
    public ButtonControl SaveButton;
    public ButtonControl ReloadButton;

    /// <summary>
    /// Layout rectangles in view pixels, with Y growing downward. PixelBounds holds 16 picker cells
    /// of 8 pixels per side, and PaletteBounds holds 16 paint cells of 10 pixels per side.
    /// </summary>
    private Rectangle PixelBounds = new Rectangle(205, 72, 128, 128);
    private Rectangle DefaultPaletteBounds = new Rectangle(23, 73, 16, 16);
    private Rectangle PaletteBounds = new Rectangle(19, 86, 160, 160);
    private Rectangle PreviewBounds = new Rectangle(212, 239, 29, 29);
    System.Drawing.ColorConverter colorConverter = new System.Drawing.ColorConverter();
    public TextureEditorScreen(PanelId id, System.Drawing.Size size, MessageBoxButtons buttons, DockMode dock)
        : base(id, size, buttons, dock)
    {
        PaletteNameEditor = new TextEditor("TestTextbox", string.Empty, new Rectangle(46, 55, 135, 20), 2, false, this);
        // The name is capped at 10 characters at the text box level.
        PaletteNameEditor.GetTextBox().MaxLength = 10;

        SaveButton = new ButtonControl("DuplicatePalette", string.Empty, new Rectangle(60, 260, 80, 35), this, new ButtonControl.ClickHandler(OnSaveClick), null);
        ReloadButton = new ButtonControl("ExportPalette", string.Empty, new Rectangle(212, 260, 80, 35), this, new ButtonControl.ClickHandler(OnReloadClick), null);

        Items.Add(PaletteNameEditor);
        Items.Add(SaveButton);
        Items.Add(ReloadButton);

        // Items holds the drawn and clicked controls, while the real WinForms text box is added as
        // a child of ContentPanel.
        ContentPanel = new System.Windows.Forms.Panel();
        ContentPanel.Controls.Add(PaletteNameEditor.GetTextBox());

        palette = ViewerFileLoader.LoadPaletteTable();
        // The initial selection is palette entry 0, since selectedIndex starts at 0.
        selectedColor = System.Drawing.Color.FromArgb(palette[selectedIndex]);
        paletteData = new byte[1024];
    }

    public override void OnInitialize()
    {
        // The name box is refilled from the session on each initialize; this is the same value
        // Save writes back.
        PaletteNameEditor.SetText(AppContext.GetInstance().GetSession().PaletteName);
        // Both buttons take frames from sprite source 64301 on a 256 by 256 sheet. Each
        // highlighted frame sits 80 pixels right of its normal frame, and the Reload frames sit 37
        // pixels below the Save frames.
        SaveButton.AddSpriteRegion(ButtonControl.RegionLayer.Base, ButtonControl.ButtonState.Normal, 64301, new Rectangle(95, 135, 80, 35), 256, 256);
        SaveButton.AddSpriteRegion(ButtonControl.RegionLayer.Base, ButtonControl.ButtonState.Highlighted, 64301, new Rectangle(175, 135, 80, 35), 256, 256);
        ReloadButton.AddSpriteRegion(ButtonControl.RegionLayer.Base, ButtonControl.ButtonState.Normal, 64301, new Rectangle(95, 172, 80, 35), 256, 256);
        ReloadButton.AddSpriteRegion(ButtonControl.RegionLayer.Base, ButtonControl.ButtonState.Highlighted, 64301, new Rectangle(175, 172, 80, 35), 256, 256);
        // Candidate events go to the panel under PanelId.CandidateList, which must be a
        // CandidateListScreen or the cast throws.
        PaletteNameEditor.GetTextBox().AddCandidatesChangedHandler(new CandidateEventHandler(((CandidateListScreen)AppContext.Panels[PanelId.CandidateList]).OnCandidatesChanged));
        PaletteNameEditor.GetTextBox().AddCandidateListClosedHandler(new CandidateEventHandler(((CandidateListScreen)AppContext.Panels[PanelId.CandidateList]).OnCandidateListClosed));
        TextureAtlas.LoadIconBitmap();
    }

    private void OnReloadClick(ButtonControl button)
    {
        // Input is disabled while the palette reloads and enabled again once it is done.
        SetEnabled(false);
        // On a failed load, both palette textures are overwritten with all-zero RGBA, which is
        // transparent black.
        if (!TextureAtlas.LoadIconBitmap())
        {
            // 262144 bytes is 256 * 256 * 4, enough for the 256 by 256 RGBA upload; the 16 by 16
            // upload reads only the first 1024 bytes.
            byte[] blankPixels = new byte[262144];

            GL.BindTexture(TextureTarget.Texture2D, Display.GetTextureAtlas().TextureIds[TextureAtlas.TextureSlot.PaletteTest]);
            GL.TexImage2D<byte>(TextureTarget.Texture2D, 0, OpenTK.Graphics.OpenGL.PixelInternalFormat.Rgba, 16, 16, 0, OpenTK.Graphics.OpenGL.PixelFormat.Rgba, OpenTK.Graphics.OpenGL.PixelType.UnsignedByte, blankPixels);

            GL.BindTexture(TextureTarget.Texture2D, Display.GetTextureAtlas().TextureIds[TextureAtlas.TextureSlot.ColorPalette]);
            GL.TexImage2D<byte>(TextureTarget.Texture2D, 0, OpenTK.Graphics.OpenGL.PixelInternalFormat.Rgba, 256, 256, 0, OpenTK.Graphics.OpenGL.PixelFormat.Rgba, OpenTK.Graphics.OpenGL.PixelType.UnsignedByte, blankPixels);
        }

        // The name box is reset from the session whether or not the load succeeded.
        PaletteNameEditor.SetText(AppContext.GetInstance().GetSession().PaletteName);
        SetEnabled(true);
    }

    private void OnSaveClick(ButtonControl button)
    {
        // A 16 by 16 32-bit bitmap gives one pixel per painted cell of PaletteTest.
        Bitmap bitmap = new Bitmap(16, 16, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

        RenderState.BindTexture(TextureAtlas.TextureSlot.PaletteTest);
        // Reading as Bgra unsigned bytes matches the in-memory byte order of Format32bppArgb on
        // little-endian machines (B, G, R, A), and 16 pixels of 4 bytes fill one 64-byte row.
        GL.GetTexImage(TextureTarget.Texture2D, 0, OpenTK.Graphics.OpenGL.PixelFormat.Bgra, OpenTK.Graphics.OpenGL.PixelType.UnsignedByte, bitmapData.Scan0);
        // Unlocking commits the written bytes to the bitmap before it is saved.
        bitmap.UnlockBits(bitmapData);
        try
        {
            // The relative path resolves against the process working directory, and each save
            // replaces the file.
            bitmap.Save("customizations\\palettes\\materialDefault.bmp", System.Drawing.Imaging.ImageFormat.Bmp);
        }
        finally
        {
            bitmap.Dispose();
        }
        // This runs only after the file write. If Save throws, the finally block disposes the
        // bitmap and the exception propagates, so the session name and the close command are
        // skipped.
        AppContext.GetInstance().GetSession().PaletteName = PaletteNameEditor.Content;
        CommandRouter.SendSource(CommandRouter.CommandSource.EditorClosed);
    }

    private void SelectPixel(Point pos)
    {
        // Integer division by the 8-pixel cell size maps a point to a cell. For example, (225, 81)
        // gives column (225 - 205) / 8 = 2, row (81 - 72) / 8 = 1 and index 2 + 1 * 16 = 18.
        // Callers test PixelBounds.Contains first, which keeps column and row in 0..15.
        int column = (pos.X - PixelBounds.X) / 8;
        int row = (pos.Y - PixelBounds.Y) / 8;
        selectedIndex = column + row * 16;

        selectedColor = System.Drawing.Color.FromArgb(palette[selectedIndex]);
        selectedColumn = column;
        selectedRow = row;
    }

    private void PaintCell(Point pos)
    {
        // 10-pixel cells: for example, (45, 120) gives column (45 - 19) / 10 = 2 and row (120 -
        // 86) / 10 = 3.
        int column = (pos.X - PaletteBounds.X) / 10;
        int row = (pos.Y - PaletteBounds.Y) / 10;

        byte[] pixel = new byte[4];
        // The packed ARGB int is split into R, G, B, A bytes to match the Rgba uploads below. For
        // example, 0xFF336699 becomes 0x33, 0x66, 0x99, 0xFF, stored both in pixel and in
        // paletteData.
        pixel[0] = paletteData[column * 4 + row * 64] =     (byte)((palette[selectedIndex] & 0x00FF0000) >> 16);
        pixel[1] = paletteData[column * 4 + row * 64 + 1] = (byte)((palette[selectedIndex] & 0x0000FF00) >> 8);
        pixel[2] = paletteData[column * 4 + row * 64 + 2] = (byte)((palette[selectedIndex] & 0x000000FF));
        pixel[3] = paletteData[column * 4 + row * 64 + 3] = (byte)((palette[selectedIndex] & 0xFF000000) >> 24);

        // 81 copies of the pixel fill a 9 by 9 block, which is 9 * 9 * 4 = 324 bytes.
        byte[] cellPixels = new byte[324];

        for (int i = 0; i < 81; i++)
        {
            Array.Copy(pixel, 0, cellPixels, i * 4, 4);
        }

        // Each upload targets whichever texture is bound, so the bind must come right before its
        // TexSubImage2D.
        RenderState.BindTexture(TextureAtlas.TextureSlot.PaletteTest);
        // PaletteTest gets one texel at (column, row), so it stays a 16 by 16 image of the painted
        // colours.
        GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, column, row, 1, 1, OpenTK.Graphics.OpenGL.PixelFormat.Rgba, OpenTK.Graphics.OpenGL.PixelType.UnsignedByte, pixel);
        RenderState.BindTexture(TextureAtlas.TextureSlot.ColorPalette);
        // A 10-texel stride with 9-texel blocks leaves one untouched texel row and column between
        // cells. For example, cell (2, 3) fills texels 20..28 by 30..38.
        GL.TexSubImage2D<byte>(TextureTarget.Texture2D, 0, column * 10, row * 10, 9, 9, OpenTK.Graphics.OpenGL.PixelFormat.Rgba, OpenTK.Graphics.OpenGL.PixelType.UnsignedByte, cellPixels);
    }

    public override void HandleMouseDown(MouseButtons buttons, Point pos)
    {
        // The base call runs first, so the buttons and text editor in Items get the click even
        // when it lands on neither grid.
        base.HandleMouseDown(buttons, pos);
        if (buttons == System.Windows.Forms.MouseButtons.Left)
        {
            if (!this.IsEnabled())
            {
                return;
            }

            // The picker is tested before the paint grid; the two rectangles do not overlap, so a
            // point hits at most one of them.
            if (PixelBounds.Contains(pos))
            {
                SelectPixel(pos);
                return;
            }

            if (PaletteBounds.Contains(pos))
            {
                PaintCell(pos);
            }
        }
    }
    public override void HandleMouseMove(MouseButtons buttons, Point pos, int dx, int dy)
    {
        base.HandleMouseMove(buttons, pos, dx, dy);

        if (!this.IsEnabled())
        {
            return;
        }

        // The bitwise test lets a drag keep selecting or painting while the left button is held,
        // even with other buttons down. Each move event handles the single cell under the pointer.
        if ((buttons & System.Windows.Forms.MouseButtons.Left) != 0)
        {
            if (PixelBounds.Contains(pos))
            {
                SelectPixel(pos);
                return;
            }

            if (PaletteBounds.Contains(pos))
            {
                PaintCell(pos);
            }
        }
    }
    public override void OnResize(int width, int height)
    {
        // The base call runs first because it recomputes NormalizeX and NormalizeY. Each rectangle
        // then maps view pixels to clip space with x' = -1 + x * NormalizeX. With a 400-pixel-wide
        // view NormalizeX is 0.005, so PreviewBounds.X of 212 becomes 0.06.
        base.OnResize(width, height);
        previewRect.X = -1.0f + (PreviewBounds.X * NormalizeX);
        previewRect.Y = 1.0f - (PreviewBounds.Y * NormalizeY);
        previewRect.Width = PreviewBounds.Width * NormalizeX;
        previewRect.Height = PreviewBounds.Height * NormalizeY;

        paletteRect.X = -1.0f + (PaletteBounds.X * NormalizeX);
        // Uses Bottom, so paletteRect.Y is the lower clip edge and paletteRect.Height extends upward.
        paletteRect.Y = 1.0f - (PaletteBounds.Bottom * NormalizeY);
        paletteRect.Width = PaletteBounds.Width * NormalizeX;
        paletteRect.Height = PaletteBounds.Height * NormalizeY;

        defaultPaletteRect.X = -1.0f + (DefaultPaletteBounds.X * NormalizeX);
        // Unlike paletteRect, this Y comes from the top edge of DefaultPaletteBounds.
        defaultPaletteRect.Y = 1.0f - (DefaultPaletteBounds.Y * NormalizeY);
        defaultPaletteRect.Width = DefaultPaletteBounds.Width * NormalizeX;
        defaultPaletteRect.Height = DefaultPaletteBounds.Height * NormalizeY;
    }

    public override void OnRender(ViewerState state, float iScaleChange)
    {
        // ContentBounds comes from the base OnResize, so clip coordinates -1..1 span this screen's
        // content area.
        GL.Viewport(ContentBounds);

        RenderState.BindTexture(TextureAtlas.TextureSlot.EditorBackground);
        GL.Begin(PrimitiveType.Quads);
        // The background quad covers the whole area first, sampling the 702 by 602 corner of the
        // texture expressed over 1024. Its bottom vertices take the larger v value.
        GL.TexCoord2(0.0f, (602.0f / 1024.0f));
        GL.Vertex2(-1, -1);
        GL.TexCoord2((702.0f / 1024.0f), (602.0f / 1024.0f));
        GL.Vertex2( 1, -1);
        GL.TexCoord2((702.0f / 1024.0f), 0.0f);
        GL.Vertex2( 1,  1);
        GL.TexCoord2(0, 0);
        GL.Vertex2(-1,  1);
        GL.End();

        RenderState.BindTexture(TextureAtlas.TextureSlot.ColorPalette);
        GL.Begin(PrimitiveType.Quads);
        // The 636/1024 corner of ColorPalette is stretched over paletteRect, with v = 0 at the
        // Bottom property edge.
        GL.TexCoord2(0.0f,      (636.0f / 1024.0f));
        GL.Vertex2(paletteRect.X,       paletteRect.Y);
        GL.TexCoord2((636.0f / 1024.0f), (636.0f / 1024.0f));
        GL.Vertex2(paletteRect.Right,   paletteRect.Y);
        GL.TexCoord2((636.0f / 1024.0f), 0.0f);
        GL.Vertex2(paletteRect.Right,   paletteRect.Bottom);
        GL.TexCoord2(0, 0);
        GL.Vertex2(paletteRect.X,       paletteRect.Bottom);
        GL.End();

        RenderState.BindTexture(TextureAtlas.TextureSlot.PaletteTest);
        GL.Begin(PrimitiveType.Quads);
        // The full PaletteTest texture fills defaultPaletteRect.
        GL.TexCoord2(0.0f, 1.0f);
        GL.Vertex2(defaultPaletteRect.X, defaultPaletteRect.Y);
        GL.TexCoord2(1.0f, 1.0f);
        GL.Vertex2(defaultPaletteRect.Right, defaultPaletteRect.Y);
        GL.TexCoord2(1.0f, 0.0f);
        GL.Vertex2(defaultPaletteRect.Right, defaultPaletteRect.Bottom);
        GL.TexCoord2(0, 0);
        GL.Vertex2(defaultPaletteRect.X, defaultPaletteRect.Bottom);
        GL.End();

        // Texturing is turned off so the preview square and outline draw in flat colours; it is
        // enabled again before the textured controls are drawn.
        GL.Disable(EnableCap.Texture2D);

        GL.Color4(selectedColor);
        GL.Rect(previewRect);

        GL.Color4(1.0f, 1.0f, 1.0f, 0.8f);
        // Line width follows the map scale. Afterward the width is reset to 1 and the colour to
        // opaque white before the controls draw.
        GL.LineWidth(1.0f * AppContext.Map.Scale);
        GL.Begin(PrimitiveType.LineLoop);
        // Outline around the selected 8-pixel picker cell at (selectedColumn, selectedRow). The -1 and -2 insets
        // keep it inside the neighbouring cells.
        GL.Vertex2(-1.0f + (PixelBounds.X       + 8 *  selectedColumn)        * NormalizeX, 1.0f - (PixelBounds.Y + 8 * (selectedRow + 1)  - 2) * NormalizeY);
        // For column 2 and row 1, the loop spans x pixels 221..228 and y pixels 79..86 before
        // conversion.
        GL.Vertex2(-1.0f + (PixelBounds.X       + 8 * (selectedColumn + 1) - 1) * NormalizeX, 1.0f - (PixelBounds.Y + 8 * (selectedRow + 1)  - 2) * NormalizeY);
        GL.Vertex2(-1.0f + (PixelBounds.X       + 8 * (selectedColumn + 1) - 1) * NormalizeX, 1.0f - (PixelBounds.Y + 8 * selectedRow          - 1) * NormalizeY);
        GL.Vertex2(-1.0f + (PixelBounds.X       + 8 *  selectedColumn)        * NormalizeX, 1.0f - (PixelBounds.Y + 8 * selectedRow          - 1) * NormalizeY);
        GL.End();

        GL.LineWidth(1.0f);
        GL.Color4(1.0f, 1.0f, 1.0f, 1.0f);
        GL.Enable(EnableCap.Texture2D);
        // Buttons draw with the ViewScale factors and the text editor with the ContentNormalize
        // factors, all set by the base OnResize.
        SaveButton.Draw(ViewScaleX, ViewScaleY, 1.0f);
        ReloadButton.Draw(ViewScaleX, ViewScaleY, 1.0f);
        PaletteNameEditor.Draw(ContentNormalizeX, ContentNormalizeY, 1.0f);
    }
}
