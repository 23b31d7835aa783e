/*
 * Builds a message dialog's buttons in OnInitialize. ButtonSet OK makes one centered button and
 * YesNo makes two; any other value makes none and leaves dialogButtons null. When Options is set,
 * each option string is rendered to a text texture and becomes a button, stacked downward by the
 * heights of the earlier ones. Every click goes through OnButtonClick, which first reads a page
 * number from the caption and then acts according to the panel Id. UiElement, also defined here,
 * is the base for the other controls: it holds caption, bounds, visibility and a hover flag, plus
 * virtual input hooks that do nothing.
 */
using OpenTK.Graphics.OpenGL;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;


public sealed class MessageButtonsDialog : DialogScreen
{
    private ButtonControl[] dialogButtons;
    private ButtonControl[] optionButtons;


    public MessageButtonsDialog(PanelId id, Size size, MessageBoxButtons buttons, DockMode dock)
        : base(id, size, buttons, dock)
    { }


    public override void OnInitialize()
    {
        switch (ButtonSet)
        {
            case MessageBoxButtons.OK:
            dialogButtons = new ButtonControl[1];
            // Centers the 64×32 button and places its top 52 above the bottom edge (32 height plus
            // 20 margin). For example, width 300 gives x 118.
            dialogButtons[0] = new ButtonControl(StringDecoder.LookupString(-1118859189), String.Empty, new RectangleF((ViewBounds.Width - 64) / 2, ViewBounds.Height - 32 - 20, 64, 32), this, OnButtonClick, null);
            // Normal and pressed use neighboring 64×32 cells at x 96 and x 160 of the 256×256
            // sheet. The Yes row is at y 0 and the No row at y 32.
            dialogButtons[0].AddSpriteRegion(ButtonControl.RegionLayer.Base, ButtonControl.ButtonState.Normal, 62400, new RectangleF(96, 0, 64, 32), 256, 256);
            dialogButtons[0].AddSpriteRegion(ButtonControl.RegionLayer.Base, ButtonControl.ButtonState.Pressed, 62400, new RectangleF(160, 0, 64, 32), 256, 256);
            Items.Add(dialogButtons[0]);
            break;
            case MessageBoxButtons.YesNo:
            dialogButtons = new ButtonControl[2];
            // Yes sits at (W-150)/2 and No 100 to its right, leaving a 36 gap. For example, width
            // 300 puts them at x 75 and x 175.
            dialogButtons[0] = new ButtonControl(StringDecoder.LookupString(-1118859189), string.Empty, new RectangleF((ViewBounds.Width - 150) / 2, ViewBounds.Height - 32 - 20, 64, 32), this, OnButtonClick, null);
            dialogButtons[0].AddSpriteRegion(ButtonControl.RegionLayer.Base, ButtonControl.ButtonState.Normal, 62400, new RectangleF(96, 0, 64, 32), 256, 256);
            dialogButtons[0].AddSpriteRegion(ButtonControl.RegionLayer.Base, ButtonControl.ButtonState.Pressed, 62400, new RectangleF(160, 0, 64, 32), 256, 256);
            Items.Add(dialogButtons[0]);
            dialogButtons[1] = new ButtonControl(StringDecoder.LookupString(-1118859182), string.Empty, new RectangleF((ViewBounds.Width - 150) / 2 + 100, ViewBounds.Height - 32 - 20, 64, 32), this, OnButtonClick, null);
            dialogButtons[1].AddSpriteRegion(ButtonControl.RegionLayer.Base, ButtonControl.ButtonState.Normal, 62400, new RectangleF(96, 32, 64, 32), 256, 256);
            dialogButtons[1].AddSpriteRegion(ButtonControl.RegionLayer.Base, ButtonControl.ButtonState.Pressed, 62400, new RectangleF(160, 32, 64, 32), 256, 256);
            Items.Add(dialogButtons[1]);
            break;
        }

        if (Options != null)
        {
            optionButtons = new ButtonControl[Options.Length];

            Fendavio.Utl.TextBuilder textBuilder = new Fendavio.Utl.TextBuilder();
            // When scaling with the viewport, the font size is 9·Zoom truncated, so Zoom 1.5 gives
            // 13; otherwise it is 10.
            textBuilder.SetFontSize((int)(ScaleWithViewport ? 9f * Zoom : 10f));
            textBuilder.SetColor(new OpenTK.Vector4(1.0f, 1.0f, 1.0f, 0.8f));
            textBuilder.SetStyle(0);
            textBuilder.SetMargin(Margin);
            // Takes the alignment from the dialog's own TextBuilder when one exists, and falls
            // back to Center.
            textBuilder.SetAlignment(TextBuilder != null ? TextBuilder.GetAlignment() : Fendavio.Utl.TextAlignment.Center);
            textBuilder.SetScaleX(ContentNormalizeX);
            textBuilder.SetScaleY(ContentNormalizeY);
            textBuilder.SetWordWrap(true);
            textBuilder.SetShadow(true);

            int offsetY = 0;

            for (int i = 0; i < optionButtons.Length; i++)
            {
                // Each option's Y offset is the sum of the earlier options' cached texture
                // heights, keyed by fontKey plus the option text, with each height rounded via
                // +0.5 and truncation. An empty previous option adds nothing. For example, heights
                // 18.4 and 20.6 give offsets 0, 18 and 39.
                string fontKey = string.Format(StringDecoder.LookupString(-1118859227), textBuilder.GetFontSize(), textBuilder.GetStyle());
                if (i != 0 && Options[i - 1] != string.Empty)
                    offsetY += (int)(AppContext.GetInstance().GetHost().Textures[fontKey + Options[i - 1]].Height + 0.5f);

                Fendavio.Utl.TextureInfo texture = Fendavio.Utl.BuildTextTexture(Options[i], textBuilder, AppContext.GetInstance().GetHost().Textures);

                // Centered options start at half the view width minus half the texture width; any
                // other alignment starts at x 0. The top is 60, scaled by Zoom when scaling with
                // the viewport, plus the offset.
                int offsetX = textBuilder.GetAlignment() == Fendavio.Utl.TextAlignment.Center ? ViewBounds.Width / 2 - (int)(texture.Width * 0.5f) : 0;

                // For DebugInfo the whole option array is passed in as a group, so the buttons
                // can act together; other hosts pass null.
                optionButtons[i] = new ButtonControl(string.Format(StringDecoder.LookupString(-1118859214), i.ToString(StringDecoder.LookupString(-1118840505))), string.Empty,
                    new RectangleF(offsetX, (int)(60f * (ScaleWithViewport ? Zoom : 1.0f)) + offsetY, texture.Width, texture.Height), this, OnButtonClick, Id == PanelId.DebugInfo ? optionButtons : null);

                // The source rectangles step down by texture.Height: row 0 is normal, row 1 hover,
                // row 2 pressed. The Selected layer reuses the pressed row.
                optionButtons[i].AddGlyphRegion(ButtonControl.RegionLayer.Base, ButtonControl.ButtonState.Normal, texture, new RectangleF(0, 0, texture.Width, texture.Height));
                optionButtons[i].AddGlyphRegion(ButtonControl.RegionLayer.Base, ButtonControl.ButtonState.Hover, texture, new RectangleF(0, texture.Height, texture.Width, texture.Height));
                optionButtons[i].AddGlyphRegion(ButtonControl.RegionLayer.Base, ButtonControl.ButtonState.Pressed, texture, new RectangleF(0, texture.Height * 2, texture.Width, texture.Height));
                optionButtons[i].AddGlyphRegion(ButtonControl.RegionLayer.Selected, ButtonControl.ButtonState.Normal, texture, new RectangleF(0, texture.Height * 2, texture.Width, texture.Height));

                // Each option plays the menu-select sound when clicked.
                optionButtons[i].ClickSound = AudioManager.SoundId.MenuSelect;

                Items.Add(optionButtons[i]);
            }
        }
    }


    /// <summary>
    /// A caption that starts with the looked-up prefix has characters 4–5 parsed as a page number,
    /// so "07" sets SelectedPageIndex to 7. Substring needs at least six characters here. The parse
    /// happens for every panel Id.
    /// </summary>
    private void OnButtonClick(ButtonControl button)
    {
        int page = 0;
        bool hasPage = false;

        if (button.caption.StartsWith(StringDecoder.LookupString(-1118859260)) && int.TryParse(button.caption.Substring(4, 2), out page))
        {
            SelectedPageIndex = page;
            hasPage = true;
        }

        // For DebugInfo, Yes turns on host snapping and then disables the dialog, while No only
        // disables it. Option clicks match neither, so the dialog stays open. For Equipment, only
        // page captions act, selecting that page's motion. For every other Id, any click disables
        // the dialog.
        switch(Id)
        {
            case PanelId.DebugInfo:
                // dialogButtons is read here, so a DebugInfo dialog needs the Yes/No set; with
                // OK only, index 1 is out of range.
                if (button == dialogButtons[0])
                {
                    AppContext.GetInstance().GetHost().IsSnapEnabled = true;
                    SetEnabled(false);
                }
                else if (button == dialogButtons[1])
                {
                    SetEnabled(false);
                }
                break;
            case PanelId.Equipment:
                if (hasPage)
                    AppContext.GetInstance().GetSession().SetMotion(MotionController.MotionKind.Select, page, false, -1);
                break;
            default:
                SetEnabled(false);
                break;
        }
    }


}
/// <summary>
/// The hovered flag changes only through OnEnter and OnLeave. OnMouseEnter and OnMouseLeave leave
/// it untouched.
/// </summary>
public class UiElement
{
    public string caption = string.Empty;
    private bool hovered;
    public System.Drawing.RectangleF bounds;
    /// <summary>
    /// Elements start visible.
    /// </summary>
    public bool visible = true;


    public UiElement(string text, RectangleF area)
    {
        caption = text;
        bounds = area;
    }

    public bool IsHovered()
    {
        return hovered;
    }


    public virtual void OnMouseUp(MouseButtons button) { }
    public virtual void OnMouseDown(MouseButtons button, Point location) { }
    public virtual void OnMouseMove(MouseButtons button, Point location) { }
    public virtual void OnMouseEnter() { }
    public virtual void OnMouseLeave() { }
    public virtual void OnEnter() { hovered = true; }
    public virtual void OnLeave() { hovered = false; }
    public virtual void OnUpdate() { }
    /// <summary>
    /// Does nothing; subclasses override it to render with the given scale and alpha.
    /// </summary>
    public virtual void Draw(float scaleX, float scaleY, float alpha) { }
}
