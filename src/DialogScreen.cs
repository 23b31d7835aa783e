/*
 * Base dialog panel that other screens extend. The constructor stores the button set and a drag
 * hit rectangle. OnInitialize then builds an OK or Yes/No row at the bottom and one option button
 * per Options entry, all routed to OnButtonClick, which acts according to the panel Id. A left
 * mouse-down inside HitBounds starts a drag that HandleMouseMove applies to both the content
 * rectangle and the normalised anchor, and any mouse-up ends it. OnRender draws the framed
 * backdrop, the dialog buttons, a centred title, the options, the caption and the footnotes in
 * that order, using a new text builder each frame.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using Fendavio;

public class DialogScreen : ViewportScreen
{
    /// <summary>
    /// Added to each option row's height and also used as each option button's text padding.
    /// </summary>
    public int BaseOffset;
    /// <summary>
    /// Added to each option row's height only.
    /// </summary>
    public int ExtraOffset;
    /// <summary>
    /// Lines drawn with the caption's start position; null draws none.
    /// </summary>
    public string[] Footnotes;
    /// <summary>
    /// OnInitialize builds one option button per entry; null means no option buttons.
    /// </summary>
    public string[] Options;
    public Rectangle HitBounds;
    /// <summary>
    /// Set by a qualifying left mouse-down and cleared on any mouse-up; while set, left-button
    /// moves shift the panel.
    /// </summary>
    public bool isDragging;
    public bool IsPinned;
    public MessageBoxButtons ButtonSet;
    /// <summary>
    /// Built in OnInitialize with one entry for OK and two for YesNo.
    /// </summary>
    private ButtonControl[] dialogButtons;
    /// <summary>
    /// Parallel to Options. It stays null until OnInitialize runs with Options set, which
    /// SetEnabled checks before touching it.
    /// </summary>
    private ButtonControl[] optionButtons;
    public string Title = string.Empty;
    public string Subtitle = string.Empty;
    public string Caption = string.Empty;
    public bool isDraggable = true;
    /// <summary>
    /// Last page number parsed from a clicked button's caption; -1 until one is parsed.
    /// </summary>
    public int SelectedPageIndex = -1;

    public DialogScreen(PanelId id, Size size, MessageBoxButtons buttons, DockMode dock)
      : base(id, size, dock)
    {
        this.ButtonSet = buttons;
        // The drag hit rectangle spans the full view width and 16 units of height from the origin.
        // It is compared with the raw mouse position.
        this.HitBounds = new Rectangle(0, 0, size.Width, 16);
    }

    public override bool IsEnabled()
    {
        return base.IsEnabled();
    }

    public override void SetEnabled(bool value)
    {
        base.SetEnabled(value);
        // Enabling changes nothing more; disabling also sets every option button inactive when
        // they exist.
        if (value || this.optionButtons == null)
            return;
        foreach (ButtonControl optionButton in this.optionButtons)
            optionButton.SetActive(false);
    }

    private void OnButtonClick(ButtonControl button)
    {
        int result = 0;
        bool hasPage = false;
        // Characters 4 and 5 of a caption that starts with the looked-up prefix are parsed as a
        // page number. Example: "07" in that place gives 7. If parsing fails, hasPage stays false.
        if (button.caption.StartsWith(StringDecoder.LookupString(-1118859260)) && int.TryParse(button.caption.Substring(4, 2), out result))
        {
            this.SelectedPageIndex = result;
            hasPage = true;
        }
        // The DebugInfo host turns on snapping for the first button and closes for the second. The
        // Equipment option menu only jumps when a page number was parsed and otherwise stays open.
        // Every other host closes on any click.
        switch (this.Id)
        {
            case PanelId.DebugInfo:
                // dialogButtons is null unless ButtonSet is OK or YesNo, so this comparison
                // needs one of those sets on a DebugInfo dialog. The OK set has no second button.
                if (button == this.dialogButtons[0])
                {
                    AppContext.GetInstance().GetHost().IsSnapEnabled = true;
                    this.SetEnabled(false);
                    break;
                }
                if (this.dialogButtons.Length > 1 && button == this.dialogButtons[1])
                {
                    this.SetEnabled(false);
                    break;
                }
                break;
            case PanelId.Equipment:
                if (hasPage)
                {
                    // The parsed number becomes the argument of the session's Select motion.
                    AppContext.GetInstance().GetSession().SetMotion(MotionController.MotionKind.Select, result, false, -1);
                    break;
                }
                break;
            default:
                this.SetEnabled(false);
                break;
        }
    }

    public override void OnInitialize()
    {
        // The buttons are placed from ViewBounds as it stands after base initialisation.
        base.OnInitialize();
        switch (this.ButtonSet)
        {
            case MessageBoxButtons.OK:
                this.dialogButtons = new ButtonControl[1];
                // The OK button is 64 by 32, centred, with its bottom 20 units above the view's
                // bottom. Example: width 300 and height 200 give x = 118 and y = 148, with integer
                // division done before conversion.
                this.dialogButtons[0] = new ButtonControl(StringDecoder.LookupString(-1118859189), string.Empty, new RectangleF((this.ViewBounds.Width - 64) / 2, this.ViewBounds.Height - 32 - 20, 64f, 32f), this, new ButtonControl.ClickHandler(this.OnButtonClick), null);
                // The normal and selected looks are two 64 by 32 regions side by side in a 256 by
                // 256 sprite sheet.
                this.dialogButtons[0].AddSpriteRegion(ButtonControl.RegionLayer.Default, ButtonControl.ButtonState.Normal, 62400, new RectangleF(96f, 0.0f, 64f, 32f), 256, 256);
                this.dialogButtons[0].AddSpriteRegion(ButtonControl.RegionLayer.Default, ButtonControl.ButtonState.Selected, 62400, new RectangleF(160f, 0.0f, 64f, 32f), 256, 256);
                this.Items.Add(this.dialogButtons[0]);
                break;
            case MessageBoxButtons.YesNo:
                this.dialogButtons = new ButtonControl[2];
                // The Yes/No pair centres a 150-unit span, with the first button at its left edge
                // and the second 100 units further right. Example: width 300 gives x = 75 and x =
                // 175.
                this.dialogButtons[0] = new ButtonControl(StringDecoder.LookupString(-1118859189), string.Empty, new RectangleF((this.ViewBounds.Width - 150) / 2, this.ViewBounds.Height - 32 - 20, 64f, 32f), this, new ButtonControl.ClickHandler(this.OnButtonClick), null);
                this.dialogButtons[0].AddSpriteRegion(ButtonControl.RegionLayer.Default, ButtonControl.ButtonState.Normal, 62400, new RectangleF(96f, 0.0f, 64f, 32f), 256, 256);
                this.dialogButtons[0].AddSpriteRegion(ButtonControl.RegionLayer.Default, ButtonControl.ButtonState.Selected, 62400, new RectangleF(160f, 0.0f, 64f, 32f), 256, 256);
                this.Items.Add(this.dialogButtons[0]);
                this.dialogButtons[1] = new ButtonControl(StringDecoder.LookupString(-1118859182), string.Empty, new RectangleF((this.ViewBounds.Width - 150) / 2 + 100, this.ViewBounds.Height - 32 - 20, 64f, 32f), this, new ButtonControl.ClickHandler(this.OnButtonClick), null);
                // The second button uses the regions 32 units lower in the same sheet.
                this.dialogButtons[1].AddSpriteRegion(ButtonControl.RegionLayer.Default, ButtonControl.ButtonState.Normal, 62400, new RectangleF(96f, 32f, 64f, 32f), 256, 256);
                this.dialogButtons[1].AddSpriteRegion(ButtonControl.RegionLayer.Default, ButtonControl.ButtonState.Selected, 62400, new RectangleF(160f, 32f, 64f, 32f), 256, 256);
                this.Items.Add(this.dialogButtons[1]);
                break;
        }
        if (this.Options == null)
            return;
        // zoom is 1 unless ScaleWithViewport is set.
        float zoom = this.ScaleWithViewport ? this.Zoom : 1f;
        this.optionButtons = new ButtonControl[this.Options.Length];
        // Rows are inset 5 units on each side: x is 5 and the width is ViewBounds.Width minus 10.
        int x = 5;
        int width = this.ViewBounds.Width - 10;
        // The list starts lower when a title is present. Only this start is scaled by zoom, while
        // the row height rowHeight is not.
        int y = (int)((this.Title == string.Empty ? 15 : 45) * zoom);
        // Example: BaseOffset 4 and ExtraOffset 2 give 18-unit rows; with a title and zoom 1, the
        // rows start at 45, 63 and 81.
        int rowHeight = 12 + this.BaseOffset + this.ExtraOffset;
        for (int index1 = 0; index1 < this.optionButtons.Length; ++index1)
        {
            // The DebugInfo host passes the array itself as the button group, so those option buttons
            // share one group. The row index is formatted into the button's name.
            this.optionButtons[index1] = new ButtonControl(string.Format(StringDecoder.LookupString(-1118859214), index1.ToString(StringDecoder.LookupString(-1118840505))), string.Format(StringDecoder.LookupString(-1118846193), this.Options[index1]), new RectangleF(x, y, width, rowHeight), this, new ButtonControl.ClickHandler(this.OnButtonClick), this.Id == PanelId.DebugInfo ? this.optionButtons : null);
            // Every option button gets the menu-select click sound, centred text placement and the
            // alignment of the dialog's TextBuilder.
            this.optionButtons[index1].ClickSound = AudioManager.SoundId.MenuSelect;
            this.optionButtons[index1].TextPlacement = ButtonControl.TextPlacementMode.Center;
            this.optionButtons[index1].SetAlignment(this.TextBuilder.GetAlignment());
            this.optionButtons[index1].TextMesh.Padding = this.BaseOffset;
            this.Items.Add(this.optionButtons[index1]);
            y += rowHeight;
        }
    }

    public override void HandleMouseMove(MouseButtons button, Point pos, int xDelta, int yDelta)
    {
        // The base handler always runs first; the panel moves only while the left button is held
        // after a drag has started.
        base.HandleMouseMove(button, pos, xDelta, yDelta);
        if (button != MouseButtons.Left || !this.isDragging)
            return;
        // The pixel rectangle and the anchor move by the same delta, the anchor as a fraction of
        // the viewport size. Example: xDelta 8 on an 800-wide viewport adds 0.01 to AnchorPoint.X.
        this.ContentBounds.X += xDelta;
        this.ContentBounds.Y += yDelta;
        this.AnchorPoint.X += (float)xDelta / this.ViewportBounds.Width;
        this.AnchorPoint.Y += (float)yDelta / this.ViewportBounds.Height;
    }

    /// <summary>
    /// Maps a window mouse position into the dialog's view units. ContentBounds is given to
    /// GL.Viewport, so its Y counts up from the bottom; the content's top in window rows is
    /// therefore the viewport height minus Y plus height. Example: viewport height 600, content at
    /// (50, 100) sized 400 by 200, view 200 by 100, and mouse (250, 350) give (100, 25).
    /// </summary>
    public Point TransformToAbsoluteMousePos(Point mousePos)
    {
        Point point = new Point()
        {
            X = mousePos.X - this.ContentBounds.X,
            Y = mousePos.Y - (this.ViewportBounds.Height - (this.ContentBounds.Height + this.ContentBounds.Y))
        };
        point.X = (int)((float)point.X / this.ContentBounds.Width * this.ViewBounds.Width);
        point.Y = (int)((float)point.Y / this.ContentBounds.Height * this.ViewBounds.Height);
        return point;
    }

    public override void HandleMouseDown(MouseButtons button, Point pos)
    {
        base.HandleMouseDown(button, pos);
        // A drag needs all four conditions: the left button, an enabled panel, isDraggable set,
        // and the press inside HitBounds.
        if (button != MouseButtons.Left || !this.IsEnabled() || (!this.isDraggable || !this.HitBounds.Contains(pos)))
            return;
        this.isDragging = true;
    }

    public override void HandleMouseUp(MouseButtons button)
    {
        base.HandleMouseUp(button);
        // Any button release ends a drag.
        this.isDragging = false;
    }

    public override void OnRender(ViewerState view, float alpha)
    {
        // The Hidden dock mode draws nothing, not even the backdrop.
        if (this.Dock == DockMode.Hidden)
            return;
        // Everything below is drawn in the normalised coordinates of the content rectangle with an
        // identity modelview matrix.
        GL.Viewport(this.ContentBounds);
        GL.MatrixMode(MatrixMode.Modelview);
        GL.LoadIdentity();
        this.DrawBackdrop(view, alpha);
        // Dialog buttons are drawn with NormalizeX and NormalizeY at full alpha, while option
        // buttons use the content scale and the frame's alpha.
        switch (this.ButtonSet)
        {
            case MessageBoxButtons.OK:
                this.dialogButtons[0].Draw(this.NormalizeX, this.NormalizeY, 1f);
                break;
            case MessageBoxButtons.YesNo:
                this.dialogButtons[0].Draw(this.NormalizeX, this.NormalizeY, 1f);
                this.dialogButtons[1].Draw(this.NormalizeX, this.NormalizeY, 1f);
                break;
        }
        // A new builder is made each frame, so the settings here never change the panel's
        // TextBuilder.
        Utl.TextBuilder textBuilder = new Utl.TextBuilder();
        // The font size is 9 times Zoom, truncated, when scaling with the viewport, and 10
        // otherwise.
        textBuilder.SetFontSize((int)(this.ScaleWithViewport ? 9f * this.Zoom : 10f));
        textBuilder.SetStyle(0);
        textBuilder.SetMargin(this.Margin);
        textBuilder.SetScaleX(this.ContentNormalizeX);
        textBuilder.SetScaleY(this.ContentNormalizeY);
        if (this.Title != string.Empty)
        {
            textBuilder.SetColor(new Vector4(0.9f, 0.8f, 0.0f, alpha));
            textBuilder.SetAlignment(Utl.TextAlignment.Center);
            // The title is centred horizontally, 30 zoomed units below the top, in yellow faded by
            // alpha.
            textBuilder.Position = new Vector3(-1f + (this.ContentBounds.Width / 2) * this.ContentNormalizeX, 1f - (int)(30f * this.EffectiveZoom) * this.ContentNormalizeY, 0.0f);
            Utl.DrawText(this.Title, textBuilder, view.Textures);
        }
        if (this.Options != null)
        {
            for (int index = 0; index < this.optionButtons.Length; ++index)
                this.optionButtons[index].Draw(this.ContentNormalizeX, this.ContentNormalizeY, alpha);
        }
        if (this.Caption != string.Empty)
        {
            textBuilder.SetAlignment(Utl.TextAlignment.Left);
            textBuilder.SetColor(new Vector4(1f, 1f, 1f, alpha));
            textBuilder.SetMargin(2);
            // The caption starts 20 units in and 30 down, or 60 down when a title takes the first
            // line.
            if (this.Title == string.Empty)
                textBuilder.Position = new Vector3(-1f + (int)(20f * this.EffectiveZoom) * this.ContentNormalizeX, 1f - (int)(30f * this.EffectiveZoom) * this.ContentNormalizeY, 0.0f);
            else
                textBuilder.Position = new Vector3(-1f + (int)(20f * this.EffectiveZoom) * this.ContentNormalizeX, 1f - (int)(60f * this.EffectiveZoom) * this.ContentNormalizeY, 0.0f);
            Utl.DrawText(this.Caption, textBuilder, view.Textures, false);
        }
        // The footnotes take the caption's start position. They keep margin 2 if the caption block
        // ran; otherwise they use this.Margin.
        if (this.Footnotes != null)
        {
            textBuilder.SetAlignment(Utl.TextAlignment.Left);
            textBuilder.SetColor(new Vector4(1f, 1f, 1f, alpha));
            if (this.Title == string.Empty)
                textBuilder.Position = new Vector3(-1f + (int)(20f * this.EffectiveZoom) * this.ContentNormalizeX, 1f - (int)(30f * this.EffectiveZoom) * this.ContentNormalizeY, 0.0f);
            else
                textBuilder.Position = new Vector3(-1f + (int)(20f * this.EffectiveZoom) * this.ContentNormalizeX, 1f - (int)(60f * this.EffectiveZoom) * this.ContentNormalizeY, 0.0f);
            Utl.DrawText(this.Footnotes, textBuilder, view.Textures);
        }
    }

    /// <summary>
    /// Draws a translucent dark fill inset 4 units, then the frame pieces from the sprite sheet:
    /// the left and right edges, four 16-unit corners, and the top and bottom edges. Each piece
    /// reuses the same base texture coordinates and picks its region through a texture-matrix
    /// translation.
    /// </summary>
    public void DrawBackdrop(ViewerState view, float alpha)
    {
        GL.Disable(EnableCap.Texture2D);
        // The fill's alpha is 0.4 times the given alpha.
        GL.Color4(0.15f, 0.05f, 0.0f, 0.4f * alpha);
        GL.Begin(PrimitiveType.Quads);
        GL.Vertex2(-1f + 4f * this.ContentNormalizeX, -1f + 4f * this.ContentNormalizeY);
        GL.Vertex2(1f - 4f * this.ContentNormalizeX, -1f + 4f * this.ContentNormalizeY);
        GL.Vertex2(1f - 4f * this.ContentNormalizeX, 1f - 4f * this.ContentNormalizeY);
        GL.Vertex2(-1f + 4f * this.ContentNormalizeX, 1f - 4f * this.ContentNormalizeY);
        GL.End();
        GL.Enable(EnableCap.Texture2D);
        // When alpha is below 1, Modulate lets the vertex colour's alpha fade the frame texture.
        // Replace is restored at the end, only on this same condition.
        if (alpha != 1f)
        {
            GL.Color4(1f, 1f, 1f, alpha);
            GL.TexEnv(TextureEnvTarget.TextureEnv, TextureEnvParameter.TextureEnvMode, (float)TextureEnvMode.Modulate);
        }
        RenderState.BindTexture(62400, false, true, false);
        GL.Begin(PrimitiveType.Quads);
        // The left edge is 4 units wide and spans between the corners. It is sampled from the
        // sheet's left column without any texture translation.
        GL.TexCoord2(0.0, 0.25);
        GL.Vertex2(-1f, -1f + 16f * this.ContentNormalizeY);
        GL.TexCoord2(0.015625, 0.25);
        GL.Vertex2(-1f + 4f * this.ContentNormalizeX, -1f + 16f * this.ContentNormalizeY);
        GL.TexCoord2(0.015625, 0.0);
        GL.Vertex2(-1f + 4f * this.ContentNormalizeX, 1f - 16f * this.ContentNormalizeY);
        GL.TexCoord2(0.0, 0.0);
        GL.Vertex2(-1f, 1f - 16f * this.ContentNormalizeY);
        GL.End();
        // From here the texture matrix is current. PushMatrix and PopMatrix around each piece keep
        // the translations from adding up.
        GL.MatrixMode(MatrixMode.Texture);
        GL.PushMatrix();
        // The right edge samples the same 0.015625-wide strip shifted 0.109375 across; on the
        // 256-wide sheet that is 4 texels moved 28.
        GL.Translate(0.109375, 0.0, 0.0);
        GL.Begin(PrimitiveType.Quads);
        GL.TexCoord2(0.0, 0.25);
        GL.Vertex2(1f - 4f * this.ContentNormalizeX, -1f + 16f * this.ContentNormalizeY);
        GL.TexCoord2(0.015625, 0.25);
        GL.Vertex2(1f, -1f + 16f * this.ContentNormalizeY);
        GL.TexCoord2(0.015625, 0.0);
        GL.Vertex2(1f, 1f - 16f * this.ContentNormalizeY);
        GL.TexCoord2(0.0, 0.0);
        GL.Vertex2(1f - 4f * this.ContentNormalizeX, 1f - 16f * this.ContentNormalizeY);
        GL.End();
        GL.PopMatrix();
        GL.PushMatrix();
        // Each corner is 16 by 16 units and samples a 0.0625 square, which is 16 texels. The four
        // corner regions sit side by side at row 0.125: top-left 0.125, top-right 0.1875,
        // bottom-left 0.25 and bottom-right 0.3125.
        GL.Translate(0.125, 0.125, 0.0);
        GL.Begin(PrimitiveType.Quads);
        GL.TexCoord2(0.0, 0.0625);
        GL.Vertex2(-1f, 1f - 16f * this.ContentNormalizeY);
        GL.TexCoord2(0.0625, 0.0625);
        GL.Vertex2(-1f + 16f * this.ContentNormalizeX, 1f - 16f * this.ContentNormalizeY);
        GL.TexCoord2(0.0625, 0.0);
        GL.Vertex2(-1f + 16f * this.ContentNormalizeX, 1f);
        GL.TexCoord2(0.0, 0.0);
        GL.Vertex2(-1, 1);
        GL.End();
        GL.PopMatrix();
        GL.PushMatrix();
        GL.Translate(0.1875, 0.125, 0.0);
        GL.Begin(PrimitiveType.Quads);
        GL.TexCoord2(0.0, 0.0625);
        GL.Vertex2(1f - 16f * this.ContentNormalizeX, 1f - 16f * this.ContentNormalizeY);
        GL.TexCoord2(0.0625, 0.0625);
        GL.Vertex2(1f, 1f - 16f * this.ContentNormalizeY);
        GL.TexCoord2(0.0625, 0.0);
        GL.Vertex2(1, 1);
        GL.TexCoord2(0.0, 0.0);
        GL.Vertex2(1f - 16f * this.ContentNormalizeX, 1f);
        GL.End();
        GL.PopMatrix();
        GL.PushMatrix();
        // The top edge stretches a 0.2421875-wide region, which is 62 texels, between the corners.
        GL.Translate(0.12890625, 0.0, 0.0);
        GL.Begin(PrimitiveType.Quads);
        GL.TexCoord2(0.0, 0.0625);
        GL.Vertex2(-1f + 16f * this.ContentNormalizeX, 1f - 16f * this.ContentNormalizeY);
        GL.TexCoord2(0.2421875, 0.0625);
        GL.Vertex2(1f - 16f * this.ContentNormalizeX, 1f - 16f * this.ContentNormalizeY);
        GL.TexCoord2(0.2421875, 0.0);
        GL.Vertex2(1f - 16f * this.ContentNormalizeX, 1f);
        GL.TexCoord2(0.0, 0.0);
        GL.Vertex2(-1f + 16f * this.ContentNormalizeX, 1f);
        GL.End();
        GL.PopMatrix();
        GL.PushMatrix();
        // The bottom edge uses the region 0.0625 below the top edge's region.
        GL.Translate(0.12890625, 0.0625, 0.0);
        GL.Begin(PrimitiveType.Quads);
        GL.TexCoord2(0.0, 0.0625);
        GL.Vertex2(-1f + 16f * this.ContentNormalizeX, -1f);
        GL.TexCoord2(0.2421875, 0.0625);
        GL.Vertex2(1f - 16f * this.ContentNormalizeX, -1f);
        GL.TexCoord2(0.2421875, 0.0);
        GL.Vertex2(1f - 16f * this.ContentNormalizeX, -1f + 16f * this.ContentNormalizeY);
        GL.TexCoord2(0.0, 0.0);
        GL.Vertex2(-1f + 16f * this.ContentNormalizeX, -1f + 16f * this.ContentNormalizeY);
        GL.End();
        GL.PopMatrix();
        GL.PushMatrix();
        GL.Translate(0.25, 0.125, 0.0);
        GL.Begin(PrimitiveType.Quads);
        GL.TexCoord2(0.0, 0.0625);
        GL.Vertex2(-1, -1);
        GL.TexCoord2(0.0625, 0.0625);
        GL.Vertex2(-1f + 16f * this.ContentNormalizeX, -1f);
        GL.TexCoord2(0.0625, 0.0);
        GL.Vertex2(-1f + 16f * this.ContentNormalizeX, -1f + 16f * this.ContentNormalizeY);
        GL.TexCoord2(0.0, 0.0);
        GL.Vertex2(-1f, -1f + 16f * this.ContentNormalizeY);
        GL.End();
        GL.PopMatrix();
        GL.PushMatrix();
        GL.Translate(0.3125, 0.125, 0.0);
        GL.Begin(PrimitiveType.Quads);
        GL.TexCoord2(0.0, 0.0625);
        GL.Vertex2(1f - 16f * this.ContentNormalizeX, -1f);
        GL.TexCoord2(0.0625, 0.0625);
        GL.Vertex2(1, -1);
        GL.TexCoord2(0.0625, 0.0);
        GL.Vertex2(1f, -1f + 16f * this.ContentNormalizeY);
        GL.TexCoord2(0.0, 0.0);
        GL.Vertex2(1f - 16f * this.ContentNormalizeX, -1f + 16f * this.ContentNormalizeY);
        GL.End();
        GL.PopMatrix();
        // Resets the colour to white and the matrix mode to modelview for the draws that follow.
        GL.Color4(1f, 1f, 1f, 1f);
        GL.MatrixMode(MatrixMode.Modelview);
        if (alpha == 1f)
            return;
        GL.TexEnv(TextureEnvTarget.TextureEnv, TextureEnvParameter.TextureEnvMode, (float)TextureEnvMode.Replace);
    }
}
