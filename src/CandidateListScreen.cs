/*
 * Three dialog variants built on DialogScreen. The first keeps the base layout but replaces
 * rendering and mouse-down handling with empty bodies. The candidate screen works from IME events:
 * OnCandidatesChanged rebuilds one numbered text block from the event's candidates, sizes the view
 * to fit the measured text, places it next to the editor's caret and enables it. Its OnRender then
 * draws the base dialog, a bar behind the selected row and the text, reading the three fields that
 * the handler wrote. The splash screen draws one textured image with a skip button whose click
 * calls ShowPanel on the main panel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using Fendavio;

/// <summary>
/// Keeps DialogScreen's fields and layout but draws nothing and ignores mouse-down. Because the
/// base HandleMouseDown is never called, isDragging never becomes true, so this panel cannot be
/// dragged.
/// </summary>
public sealed class SilentDialogScreen : DialogScreen
{
    public SilentDialogScreen(PanelId id, Size size, MessageBoxButtons buttons, DockMode dock)
      : base(id, size, buttons, dock)
    {
    }

    public override void OnRender(ViewerState view, float alpha)
    {
    }

    public override void HandleMouseDown(MouseButtons button, Point pos)
    {
    }
}

public sealed class CandidateListScreen : DialogScreen
{
    /// <summary>
    /// Zero-based row taken from the event; OnRender multiplies it by the row height to place the
    /// highlight bar.
    /// </summary>
    private int _selectedIndex;
    /// <summary>
    /// Number of rows in candidateText; OnRender divides the measured text height by it to get one
    /// row's height.
    /// </summary>
    private int _candidateCount;
    /// <summary>
    /// All candidates joined into one string, each with its one-based number; it is measured for
    /// sizing here and drawn every frame.
    /// </summary>
    private string candidateText = string.Empty;

    public CandidateListScreen(PanelId id, Size size, MessageBoxButtons buttons, DockMode dock)
      : base(id, size, buttons, dock)
    {
        // TextBuilder is replaced by a plain builder with zero line spacing. The per-row height computed
        // in OnRender depends on this even spacing.
        this.TextBuilder = new Utl.TextBuilder();
        this.TextBuilder.LineSize = 0;
        this.TextBuilder.SetAlignment(Utl.TextAlignment.Left);
    }

    public void OnCandidatesChanged(object sender, Utl.ImeTextBox.ImeCandidateEventArgs e)
    {
        // A null sender returns before any field changes, because the sender is cast to TextEditor
        // for positioning.
        if (sender == null)
            return;
        TextEditor editor = (TextEditor)sender;
        this._selectedIndex = e.SeletedIndex;
        // _candidateCount is used as a divisor in OnRender, so an empty candidate list hides the dialog
        // instead of enabling it.
        this._candidateCount = e.candidates.Length;
        this.candidateText = string.Empty;
        // Example: three candidates give entries numbered 1, 2 and 3, each number followed by one
        // looked-up separator and the candidate. A second separator goes between entries but not
        // after the last.
        for (int index = 0; index < e.candidates.Length; ++index)
            this.candidateText = this.candidateText + (index + 1).ToString() + StringDecoder.LookupString(-1118858426) + e.candidates[index] + (index != e.candidates.Length - 1 ? StringDecoder.LookupString(-1118832287) : string.Empty);
        // The text is measured at a fixed size of 9, while OnRender uses 9 times the map scale, so
        // ViewBounds holds unscaled units.
        this.TextBuilder.SetFontSize(9f);
        Size size = Utl.MeasureText(this.candidateText, this.TextBuilder);
        // Adds 20 units of width and 30 of height around the text. PositionCandidateWindow reads
        // this new height, so sizing must happen before positioning.
        this.ViewBounds.Width = 20 + size.Width;
        this.ViewBounds.Height = 30 + size.Height;
        this.PositionCandidateWindow(editor);
        this.SetEnabled(e.candidates.Length > 0);
    }

    public void PositionCandidateWindow(TextEditor editor)
    {
        int caretOffset = 0;
        // Sums the character widths up to the text box's selection start, which gives the caret's
        // offset; the sum is added unscaled to the screen x.
        for (int index = 0; index < editor.GetTextBox().SelectionStart; ++index)
            caretOffset += editor.CharWidths[index];
        int x = editor.Owner.ContentBounds.X + (int)((editor.bounds.X + editor.LeftPadding + editor.LeftInset - 10f - 18f) * AppContext.Map.Scale) + caretOffset;
        // The window is placed on one side of the editor by stepping back from the owner's far
        // edge by the editor's bottom plus the window height, both scaled.
        int y = editor.Owner.ContentBounds.Y + editor.Owner.ContentBounds.Height - (int)((editor.bounds.Bottom + this.ViewBounds.Height) * AppContext.Map.Scale);
        // When that lands below zero, the window moves by the editor height plus its own height to
        // the editor's other side. Example: scale 1, editor height 20 and window height 50 shift
        // it by 70.
        if (y < 0)
            y += (int)((editor.bounds.Height + this.ViewBounds.Height) * AppContext.Map.Scale);
        // The anchor is the window's centre as a fraction of the client size. Example: x 100,
        // width 80, scale 1 and client width 800 give (100 + 40) / 800 = 0.175.
        this.AnchorPoint.X = (x + this.ViewBounds.Width * AppContext.Map.Scale / 2f) / AppContext.Map.ClientSize.Width;
        this.AnchorPoint.Y = (y + this.ViewBounds.Height * AppContext.Map.Scale / 2f) / AppContext.Map.ClientSize.Height;
        // The base resize runs with the current client size after the anchor and view size are
        // updated.
        base.OnResize(AppContext.Map.ClientSize.Width, AppContext.Map.ClientSize.Height);
    }

    public void OnCandidateListClosed(object sender, Utl.ImeTextBox.ImeCandidateEventArgs e)
    {
        // Only disables the dialog; the stored text, count and selection stay until the next
        // change event.
        this.SetEnabled(false);
    }

    public override void OnRender(ViewerState view, float alpha)
    {
        base.OnRender(view, alpha);
        // The text origin sits 10 scaled units from the left and 20 from the top, rounded to whole
        // pixels before normalising.
        this.TextBuilder.Position = new Vector3(-1f + (int)(10f * AppContext.Map.Scale) * this.ContentNormalizeX, 1f - (int)(20f * AppContext.Map.Scale) * this.ContentNormalizeY, 0.0f);
        this.TextBuilder.SetScaleX(this.ContentNormalizeX);
        this.TextBuilder.SetScaleY(this.ContentNormalizeY);
        this.TextBuilder.SetFontSize((int)(9f * AppContext.Map.Scale));
        this.TextBuilder.SetColor(new Vector4(1f, 1f, 1f, 0.6f));
        Size textSize = Utl.MeasureText(this.candidateText, this.TextBuilder);
        // Each row's height is the measured text height divided by the number of candidates. The
        // highlight quad spans from row _selectedIndex to the next row, shaded from the top colour to
        // the bottom colour.
        int rowHeight = textSize.Height / this._candidateCount;
        // The bar's top offset pairs the 20-unit text offset with the builder's padding, so row 0
        // lines up with the first line of text.
        int topMargin = 20 + this.TextBuilder.Padding;
        GL.Disable(EnableCap.Texture2D);
        GL.Begin(PrimitiveType.Quads);
        GL.Color4(0.19921875, 0.1328125, 0.06640625, 0.6);
        // Example: topMargin 20, scale 1, rowHeight 12 and selected index 2 put the bar's edges 44
        // and 56 units below the top, inset 4 units from each side.
        GL.Vertex2(-1f + 4f * this.ContentNormalizeX, 1f - (int)(topMargin * AppContext.Map.Scale + (this._selectedIndex + 1) * rowHeight) * this.ContentNormalizeY);
        GL.Vertex2(1f - 4f * this.ContentNormalizeX, 1f - (int)(topMargin * AppContext.Map.Scale + (this._selectedIndex + 1) * rowHeight) * this.ContentNormalizeY);
        GL.Color4(0.46484375, 0.19921875, 0.0, 0.6);
        GL.Vertex2(1f - 4f * this.ContentNormalizeX, 1f - (int)(topMargin * AppContext.Map.Scale + this._selectedIndex * rowHeight) * this.ContentNormalizeY);
        GL.Vertex2(-1f + 4f * this.ContentNormalizeX, 1f - (int)(topMargin * AppContext.Map.Scale + this._selectedIndex * rowHeight) * this.ContentNormalizeY);
        GL.End();
        // Restores opaque white and texturing, which the text draw needs after the untextured
        // quad.
        GL.Color4(1f, 1f, 1f, 1f);
        GL.Enable(EnableCap.Texture2D);
        Utl.DrawText(this.candidateText, this.TextBuilder, AppContext.GetInstance().GetHost().Textures, false);
    }
}

/// <summary>
/// Splash image with a skip button that closes it (a second ShowPanel on the open panel).
/// </summary>
public sealed class SplashScreen : DialogScreen
{
    private ButtonControl skipButton;

    public SplashScreen(PanelId id, Size size, MessageBoxButtons buttons, DockMode dock)
      : base(id, size, buttons, dock)
    {
        // The caption doubles as the button's identity; SkipButton_Clicked compares it against the
        // same looked-up string.
        this.skipButton = new ButtonControl(StringDecoder.LookupString(-1118859193), string.Empty, new RectangleF(252.8428f, 449.74957f, 39.130436f, 39.06511f), this, new ButtonControl.ClickHandler(this.SkipButton_Clicked), null);
        this.skipButton.AddAnimatedRegion(ButtonControl.RegionLayer.Default, ButtonControl.ButtonState.Selected, TextureAtlas.TextureSlot.NewWinBMes02, new RectangleF(54.5f, 664.5f, 39f, 39f), 512, 1024);
        this.Items.Add(this.skipButton);
    }

    private void SkipButton_Clicked(ButtonControl button)
    {
        string caption = button.caption;
        // A click from a button with any other caption is ignored.
        if (!(caption == StringDecoder.LookupString(-1118859193)))
            return;
        AppContext.MainPanel.ShowPanel(PanelId.Splash);
    }

    public override void OnRender(ViewerState view, float alpha)
    {
        // One full-viewport quad samples a 598 by 1198 texel area of the bound texture, in
        // coordinates expressed over 1024 and 2048, starting one texel in from the corner.
        RenderState.BindTexture(TextureAtlas.TextureSlot.NewWinBMes02);
        GL.Viewport(this.ContentBounds);
        GL.Begin(PrimitiveType.Quads);
        GL.TexCoord2(1.0 / 1024.0, 1199.0 / 2048.0);
        GL.Vertex2(-1, -1);
        GL.TexCoord2(599f / 1024f, 1199f / 2048f);
        GL.Vertex2(1, -1);
        GL.TexCoord2(599f / 1024f, 1f / 2048f);
        GL.Vertex2(1, 1);
        GL.TexCoord2(1f / 1024f, 1f / 2048f);
        GL.Vertex2(-1, 1);
        GL.End();
        // The button is drawn after the image so it sits on top.
        this.skipButton.Draw(this.NormalizeX, this.NormalizeY, 1f);
    }
}
