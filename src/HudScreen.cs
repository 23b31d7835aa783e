/*
 * Builds and draws a heads-up overlay of textured buttons, side panels, a minimap with a compass
 * needle, a position marker, status bars and HUD text. Clicks are dispatched by button caption,
 * either to flip a host setting or to open and close side panels. ActiveLeftPanel and
 * ActiveRightPanel record which panel is open on each side, and SwitchPanel keeps at most one per
 * side. OnResize derives borderOffset, the view scales and the button X positions from
 * AppContext.Map, and hit tests and drawing read those values. OnRender draws the open panels
 * first and then the HUD layers, skipping the minimap or marker while the panel on that side is
 * open.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using Fendavio;

/// <summary>
/// A DialogScreen whose hit testing, mouse handling and rendering cover the whole HUD layer rather
/// than a single dialog.
/// </summary>
public sealed class HudScreen : DialogScreen
{
  public TextEditor TitleLabel;
  public DialogScreen ActiveLeftPanel;
  public DialogScreen ActiveRightPanel;
  public ButtonControl ToggleButton;
  public ButtonControl ViewToggleButton;
  public ButtonControl InventoryButton;
  public ButtonControl MenuButton;
  public ButtonControl MapTabButton;
  public ButtonControl OptionsButton;
  public ButtonControl HelpButton;
  public ButtonControl CloseButton;
  public bool IsLeftPanelOpen;
  public bool IsRightPanelOpen;
  /// <summary>
  /// One text builder is shared by both HUD text lines, so DrawHudText resets scale, font size,
  /// position, colours and style before each draw. Shadow and centre alignment are set once in the
  /// constructor.
  /// </summary>
  private Utl.TextBuilder textBuilder;
  /// <summary>
  /// Set in OnResize to 20 - 20 / Map.Offset, truncated to int. Offset 2 gives 10 and Offset 1
  /// gives 0. Hit tests shift points by this amount before checking compassArea.
  /// </summary>
  private int borderOffset;
  /// <summary>
  /// Holds every button except ToggleButton, so OnResize repositions only these. ToggleButton keeps
  /// the X it was given in the constructor.
  /// </summary>
  public List<ButtonControl> Buttons = new List<ButtonControl>();
  /// <summary>
  /// Receives mouse down, move and hover input, always with the cursor position from CursorSet
  /// rather than the location passed in. OnRender draws its selection last, and ClosePanel asks it
  /// whether a selection is in progress.
  /// </summary>
  public MouseSelectionHandler Mouse = new MouseSelectionHandler();
  /// <summary>
  /// The 15 by 15 compass hit area. OnResize moves X to ViewBounds.Width - 75, and Y stays at 63.
  /// </summary>
  private Rectangle compassArea = new Rectangle(178, 63, 15, 15);

  public HudScreen(PanelId id, Size size, MessageBoxButtons buttons, DockMode dock) : base(id, size, buttons, dock)
  {
    // The builder is configured before any drawing, because DrawHudText only changes per-draw
    // settings and never sets shadow or alignment.
    textBuilder = new Utl.TextBuilder();
    textBuilder.SetShadow(true);
    textBuilder.SetAlignment(Utl.TextAlignment.Center);

    // ToggleButton goes straight into Items and not into Buttons, so its bounds are never
    // recomputed on resize.
    ToggleButton = new ButtonControl(StringDecoder.LookupString(-1118858287), string.Empty, new RectangleF(115.45098f, 540.528f, 25.09804f, 29.232f), this, new ButtonControl.ClickHandler(HandleButtonClick), null);
    ToggleButton.AddAnimatedRegion(ButtonControl.RegionLayer.Overlay, ButtonControl.ButtonState.Normal, TextureAtlas.TextureSlot.Hud, new RectangleF(486.5f, 373.5f, 25f, 29f), 512, 512);
    ToggleButton.IsToggle = true;
    Items.Add(ToggleButton);

    ViewToggleButton = new ButtonControl(StringDecoder.LookupString(-1118858333), string.Empty, new RectangleF(0f, 499.2f, 23.090197f, 24.192f), this, new ButtonControl.ClickHandler(HandleButtonClick), null);
    ViewToggleButton.AddAnimatedRegion(ButtonControl.RegionLayer.Overlay, ButtonControl.ButtonState.Normal, TextureAtlas.TextureSlot.Hud, new RectangleF(379.5f, 191.5f, 23f, 24f), 512, 512);
    // Order sets the horizontal position: OnResize places the button at ViewBounds.Width - 256 +
    // Order * 256 / 255, replacing the X of 0 given here.
    ViewToggleButton.Order = 79;
    ViewToggleButton.IsToggle = true;
    // The button starts active. Its click handler changes the host lighting flag, which gates
    // DrawPlayerMarker and the tool-name text.
    ViewToggleButton.SetActive(true);
    Buttons.Add(ViewToggleButton);

    // InventoryButton, MapTabButton and HelpButton share one Y, and MenuButton, OptionsButton and
    // CloseButton share another. Only their Order values keep them apart horizontally.
    InventoryButton = new ButtonControl(StringDecoder.LookupString(-1118858315), string.Empty, new RectangleF(0f, 565.728f, 32.125492f, 32.256f), this, new ButtonControl.ClickHandler(HandleButtonClick), null);
    InventoryButton.Order = 127;
    InventoryButton.AddAnimatedRegion(ButtonControl.RegionLayer.Base, ButtonControl.ButtonState.Pressed, TextureAtlas.TextureSlot.Hud, new RectangleF(478.5f, 328.5f, 32f, 32f), 512, 512);
    Buttons.Add(InventoryButton);

    MenuButton = new ButtonControl(StringDecoder.LookupString(-1118858361), string.Empty, new RectangleF(0f, 532.464f, 32.125492f, 32.256f), this, new ButtonControl.ClickHandler(HandleButtonClick), null);
    MenuButton.Order = 145;
    MenuButton.AddAnimatedRegion(ButtonControl.RegionLayer.Base, ButtonControl.ButtonState.Pressed, TextureAtlas.TextureSlot.Hud, new RectangleF(374.5f, 373.5f, 32f, 32f), 512, 512);
    Buttons.Add(MenuButton);

    MapTabButton = new ButtonControl(StringDecoder.LookupString(-1118858358), string.Empty, new RectangleF(0f, 565.728f, 32.125492f, 32.256f), this, new ButtonControl.ClickHandler(HandleButtonClick), null);
    MapTabButton.Order = 163;
    MapTabButton.AddAnimatedRegion(ButtonControl.RegionLayer.Base, ButtonControl.ButtonState.Pressed, TextureAtlas.TextureSlot.Hud, new RectangleF(392.5f, 406.5f, 32f, 32f), 512, 512);
    Buttons.Add(MapTabButton);

    OptionsButton = new ButtonControl(StringDecoder.LookupString(-1118858338), string.Empty, new RectangleF(0f, 532.464f, 32.125492f, 32.256f), this, new ButtonControl.ClickHandler(HandleButtonClick), null);
    OptionsButton.Order = 181;
    OptionsButton.AddAnimatedRegion(ButtonControl.RegionLayer.Base, ButtonControl.ButtonState.Pressed, TextureAtlas.TextureSlot.Hud, new RectangleF(410.5f, 373.5f, 32f, 32f), 512, 512);
    Buttons.Add(OptionsButton);

    HelpButton = new ButtonControl(StringDecoder.LookupString(-1118838616), string.Empty, new RectangleF(0f, 565.728f, 32.125492f, 32.256f), this, new ButtonControl.ClickHandler(HandleButtonClick), null);
    HelpButton.Order = 200;
    HelpButton.AddAnimatedRegion(ButtonControl.RegionLayer.Base, ButtonControl.ButtonState.Pressed, TextureAtlas.TextureSlot.Hud, new RectangleF(429.5f, 406.5f, 32f, 32f), 512, 512);
    Buttons.Add(HelpButton);

    CloseButton = new ButtonControl(StringDecoder.LookupString(-1118858653), string.Empty, new RectangleF(0f, 532.464f, 32.125492f, 32.256f), this, new ButtonControl.ClickHandler(HandleButtonClick), null);
    CloseButton.Order = 217;
    CloseButton.AddAnimatedRegion(ButtonControl.RegionLayer.Base, ButtonControl.ButtonState.Pressed, TextureAtlas.TextureSlot.Hud, new RectangleF(446.5f, 373.5f, 32f, 32f), 512, 512);
    Buttons.Add(CloseButton);

    ContentPanel = new Panel();
    // The label's width is reset in OnResize to ViewBounds.Width - 348. Its height, 16, and its
    // position stay as given here.
    TitleLabel = new TextEditor(StringDecoder.LookupString(-1118858637), string.Empty, new Rectangle(154, 566, 432, 16), 0, false, this);

    // Items ends up with ToggleButton first and then the Buttons entries in list order.
    // ContainsPoint walks Items in that order.
    foreach (ButtonControl button in Buttons)
    {
      Items.Add(button);
    }

  }

  /// <summary>
  /// Dispatches on the clicked button's caption, comparing it with the same lookup keys used to
  /// build each button. A caption key changed in one place and not the other stops that button from
  /// doing anything. A caption that matches no branch falls through with no effect.
  /// </summary>
  public void HandleButtonClick(ButtonControl button)
  {
    string caption = button.caption;

    if (caption == StringDecoder.LookupString(-1118858287))
    {
      // While Binder.IsBound() holds and neither Attack nor Skill is set in the current
      // motion, the click goes to the session and the button's own toggle state stays as it is. In
      // any other case only the button flips.
      if (AppContext.GetInstance().GetSession().Binder.IsBound() && (AppContext.GetInstance().GetSession().GetCurrentMotion() & (MotionController.MotionKind.Attack | MotionController.MotionKind.Skill)) == 0)
      {
        AppContext.GetInstance().GetSession().ToggleActiveState();
        return;
      }
      ToggleButton.SetActive(!ToggleButton.IsActive());
    }
    else if (caption == StringDecoder.LookupString(-1118858333))
    {
      // Flips lighting on the host ViewerState. The button's own highlight is not set here.
      ViewerState state = AppContext.GetInstance().GetHost();
      state.SetUseLighting(!state.GetUseLighting());
    }
    else if (caption == StringDecoder.LookupString(-1118858315))
    {
      // Flips the ItemList panel directly instead of going through ShowPanel. ActiveLeftPanel is
      // therefore not changed, and OnRender's left-panel drawing and the marker gate do not see
      // this panel.
      DialogScreen itemList = AppContext.Panels[PanelId.ItemList];
      itemList.SetEnabled(!itemList.IsEnabled());
    }
    else if (caption == StringDecoder.LookupString(-1118858361))
    {
      // ShowPanel makes this a toggle: a second click closes ItemPlacement if it is still the
      // active left panel.
      ShowPanel(PanelId.ItemPlacement);
    }
    else if (caption == StringDecoder.LookupString(-1118858338))
    {
      // Placement is a right-side panel, so opening it replaces Splash if that was open.
      ShowPanel(PanelId.Placement);
    }
    else if (caption == StringDecoder.LookupString(-1118858653))
    {
      // The right-side close can be refused while a selection is in progress (see ClosePanel).
      ShowPanel(PanelId.Splash);
    }
  }

  public override void OnResize(Int32 width, Int32 height)
  {
    // Example: Map.Offset 4 gives 20 - 5 = 15. An Offset below 1 makes the value negative.
    borderOffset = (int)(20.0f - (20.0f / AppContext.Map.Offset));
    // The view is always 600 units tall in layout terms, with a width that follows the aspect
    // ratio. AspectRatio 4/3 gives 800.
    ViewBounds.Width = (int)(600f * AppContext.Map.AspectRatio);
    ContentBounds = AppContext.Map.Bounds;
    ViewportBounds = AppContext.Map.Bounds;
    // These map layout units onto the 2-unit span of normalized device coordinates. Width 800
    // gives 0.0025 per unit, so 800 units cover -1 to 1.
    ViewScaleX = 2.0f / ViewBounds.Width;
    ViewScaleY = 2.0f / ViewBounds.Height;
    foreach (ButtonControl button in Buttons)
    {
      // Example with width 800: Order 79 gives 544 + 79.3 = 623.3, and Order 217 gives 544 + 217.9
      // = 761.9. The 32-unit-wide button then ends just inside 800.
      button.bounds.X = ViewBounds.Width - 256 + (button.Order * 256f / 255f);
    }
    // 181 is the compass offset within the 256-unit right strip that the buttons also use. Width
    // 800 gives 725.
    compassArea.X = ViewBounds.Width - 256 + 181;
    // The label's width shrinks and grows with the view, while its X stays at 154.
    TitleLabel.bounds.Width = ViewBounds.Width - 348;
  }

  public override void HandleMouseDown(MouseButtons button, Point location)
  {
    // The base handling runs before the selection handler and the compass test, so both act on the
    // same click after the base screen has seen it.
    base.HandleMouseDown(button, location);
    Mouse.HandleMouseDown(button, CursorSet.GetInstance().MousePosition);
    // Only the left button can reset the compass. Other buttons still reach the selection handler
    // above.
    if (button == MouseButtons.Left)
    {
      // location is a struct copy, so this shift only changes the local value used for the
      // compass test.
      location.X -= borderOffset;
      // X moves left and Y moves down by borderOffset, the same shift ContainsPoint applies. The
      // two tests therefore agree on what counts as the compass.
      location.Y += borderOffset;
      if (compassArea.Contains(location))
      {
        // A click on the compass resets the camera heading through SetDegrees(0), which the
        // needle rotation in DrawMinimap reads, and clears the camera's tilt (Turns).
        AppContext.GetInstance().GetHost().Camera.SetDegrees(0f);
        AppContext.GetInstance().GetHost().Camera.Turns = 0;
      }
    }
  }

  /// <summary>
  /// Reports whether the point lies over any HUD item or over the compass. The Y axis is first
  /// flipped against the map height, so with height 600 an input Y of 100 becomes 500.
  /// </summary>
  public override bool ContainsPoint(Point pos)
  {
    pos.Y = AppContext.Map.Bounds.Height - pos.Y;
    pos = TransformToAbsoluteMousePos(pos);
    // Any item hit returns true at once. The compass is checked only when no item matched.
    foreach (UiElement control in Items)
    {
      if (control.bounds.Contains(pos))
        return true;
    }
    // This applies the same borderOffset shift as HandleMouseDown, so a point reported as inside
    // here also resets the compass when left-clicked.
    pos.X -= borderOffset;
    pos.Y += borderOffset;
    if (compassArea.Contains(pos))
      return true;

    return false;
  }

  public void ForwardPointerInput(IPieceHighlighter target)
  {
    // Registers the target with the selection handler. The handler then sends its pointer results
    // to that target.
    Mouse.RegisterTarget(target);
  }

  public override void HandleMouseMove(MouseButtons button, Point location, Int32 x, Int32 y)
  {
    // The button and location arguments are not used. Movement is reported with the CursorSet
    // position plus the x and y values.
    Mouse.HandleMouseMove(CursorSet.GetInstance().MousePosition, x, y);
  }

  public void ForwardMouseMove(Point location, Int32 z)
  {
    // The location argument is not used. Hover is reported with the CursorSet position and z.
    Mouse.HandleHover(CursorSet.GetInstance().MousePosition, z);
  }

  /// <summary>
  /// Toggles a panel. If ClosePanel closes it, nothing more happens; otherwise SwitchPanel opens
  /// it. Trace: Placement is open and a selection is active, so ClosePanel returns false and
  /// SwitchPanel disables Placement and enables it again, leaving it open.
  /// </summary>
  public void ShowPanel(PanelId panelId)
  {
    if (!ClosePanel(panelId))
    {
      SwitchPanel(panelId);
    }
  }

  /// <summary>
  /// Splash and Placement share the right slot, and AttributePoints, ItemPlacement and ItemList
  /// share the left slot. The previous panel in the slot is disabled before the new one is enabled,
  /// keeping one per side. Ids outside these five are ignored.
  /// </summary>
  public void SwitchPanel(PanelId panelId)
  {
    switch (panelId)
    {
      case PanelId.Splash:
      case PanelId.Placement:
        if (ActiveRightPanel != null)
        {
          ActiveRightPanel.SetEnabled(false);
        }
        ActiveRightPanel = AppContext.Panels[panelId];
        ActiveRightPanel.SetEnabled(true);
        break;
      case PanelId.AttributePoints:
      case PanelId.ItemPlacement:
      case PanelId.ItemList:
        if (ActiveLeftPanel != null)
        {
          ActiveLeftPanel.SetEnabled(false);
        }
        ActiveLeftPanel = AppContext.Panels[panelId];
        ActiveLeftPanel.SetEnabled(true);
        break;
    }
  }

  /// <summary>
  /// Returns true only when the given panel is the one currently recorded for its side and it has
  /// now been closed. A panel that is merely enabled, as after the inventory toggle, is not closed
  /// here.
  /// </summary>
  public bool ClosePanel(PanelId panelId)
  {
    switch (panelId)
    {
      case PanelId.Splash:
      case PanelId.Placement:
        if (ActiveRightPanel == AppContext.Panels[panelId])
        {
          // The right side refuses to close while the selection handler is selecting. The left
          // side has no such check.
          if (Mouse.IsSelecting())
          {
            return false;
          }
          ActiveRightPanel.SetEnabled(false);
          ActiveRightPanel = null;
          return true;
        }
        break;
      case PanelId.AttributePoints:
      case PanelId.ItemPlacement:
      case PanelId.ItemList:
        if (ActiveLeftPanel == AppContext.Panels[panelId])
        {
          ActiveLeftPanel.SetEnabled(false);
          ActiveLeftPanel = null;
          return true;
        }
        break;
    }

    // This is reached for an id that is not the open panel on its side or belongs to neither side.
    // ShowPanel then opens that panel.
    return false;
  }

  public override void OnRender(ViewerState state, float elapsed)
  {
    // Side panels are drawn with the host ViewerState and not with the state argument, and before
    // the HUD layers so the HUD lies on top.
    if (ActiveLeftPanel != null)
    {
      ActiveLeftPanel.OnRender(AppContext.GetInstance().GetHost(), elapsed);
    }
    if (ActiveRightPanel != null)
    {
      ActiveRightPanel.OnRender(AppContext.GetInstance().GetHost(), elapsed);
    }
    // The viewport and HUD texture are set after the panels are drawn, so every quad below uses
    // Map.Bounds and the Hud atlas.
    GL.Viewport(AppContext.Map.Bounds);
    RenderState.BindTexture(TextureAtlas.TextureSlot.Hud);
    if (ActiveLeftPanel == null)
    {
      // The marker and minimap share screen space with their side's panel, so each is drawn only
      // while that side has no open panel.
      DrawPlayerMarker(AppContext.Map);
    }
    if (ActiveRightPanel == null)
    {
      DrawMinimap();
    }
    DrawStatusBars();
    // Buttons are drawn after DrawStatusBars has set the blend mode back to SrcAlpha /
    // OneMinusSrcAlpha, in the same fixed order as their fields.
    ToggleButton.Draw(ViewScaleX, ViewScaleY, 1f);
    ViewToggleButton.Draw(ViewScaleX, ViewScaleY, 1f);
    InventoryButton.Draw(ViewScaleX, ViewScaleY, 1f);
    MenuButton.Draw(ViewScaleX, ViewScaleY, 1f);
    MapTabButton.Draw(ViewScaleX, ViewScaleY, 1f);
    OptionsButton.Draw(ViewScaleX, ViewScaleY, 1f);
    HelpButton.Draw(ViewScaleX, ViewScaleY, 1f);
    CloseButton.Draw(ViewScaleX, ViewScaleY, 1f);
    DrawHudText();
    ((EquipmentBar)AppContext.Panels[PanelId.QuickBar]).OnRender(state, elapsed);
    Mouse.DrawSelection();
  }

  /// <summary>
  /// Runs only while the host fog flag is on. The compass background is drawn as a quad around a
  /// point offset from the top-right corner. The needle is then rotated about that point by the
  /// camera heading. Push and pop keep the translate, rotate and scale from affecting later
  /// drawing.
  /// </summary>
  public void DrawMinimap()
  {
    if (!AppContext.GetInstance().GetHost().GetUseFog())
    {
      return;
    }
    GL.PushMatrix();
    // Positive offsets from 1 place the origin near the top-right corner, measured in pixels
    // through PixelSizeX and PixelSizeY.
    GL.Translate(1f - (20 + Display.Trig.Buckets[48]) * AppContext.Map.PixelSizeX, 1f - (20 + Display.Trig.Buckets[51]) * AppContext.Map.PixelSizeY, 0f);
    GL.Begin(PrimitiveType.Quads);
    GL.TexCoord2(0.6962890625, 0.6689453125);
    GL.Vertex2(-Display.Trig.Buckets[41] * AppContext.Map.PixelSizeX, -Display.Trig.Buckets[42] * AppContext.Map.PixelSizeY);
    GL.TexCoord2(0.8525390625, 0.6689453125);
    GL.Vertex2(Display.Trig.Buckets[40] * AppContext.Map.PixelSizeX, -Display.Trig.Buckets[42] * AppContext.Map.PixelSizeY);
    GL.TexCoord2(0.8525390625, 0.5009765625);
    GL.Vertex2(Display.Trig.Buckets[40] * AppContext.Map.PixelSizeX, Display.Trig.Buckets[45] * AppContext.Map.PixelSizeY);
    GL.TexCoord2(0.6962890625, 0.5009765625);
    GL.Vertex2(-Display.Trig.Buckets[41] * AppContext.Map.PixelSizeX, Display.Trig.Buckets[45] * AppContext.Map.PixelSizeY);
    GL.End();
    // Scaling by AspectRatio, rotating, then scaling by 1 / AspectRatio keeps the rotated needle
    // from being stretched by the non-square aspect. Without the pair, the needle would skew as it turns.
    GL.Scale(1f, AppContext.Map.AspectRatio, 1f);
    GL.Rotate((double)AppContext.GetInstance().GetHost().Camera.GetDegrees(), new Vector3d(0d, 0d, 1d));
    GL.Scale(1f, 1f / AppContext.Map.AspectRatio, 1f);
    // The needle length follows Map.Offset; with Offset 2 it is 103 units before the PixelSizeY scale.
    float needleLength = 51.5f * AppContext.Map.Offset;
    GL.Begin(PrimitiveType.Quads);
    GL.TexCoord2(0.50097656f, 0.7001953f);
    GL.Vertex2(-Display.Trig.Buckets[50] * AppContext.Map.PixelSizeX, -needleLength * AppContext.Map.PixelSizeY);
    GL.TexCoord2(0.69433594f, 0.7001953f);
    GL.Vertex2(Display.Trig.Buckets[50] * AppContext.Map.PixelSizeX, -needleLength * AppContext.Map.PixelSizeY);
    GL.TexCoord2(0.69433594f, 0.50097656f);
    GL.Vertex2(Display.Trig.Buckets[50] * AppContext.Map.PixelSizeX, needleLength * AppContext.Map.PixelSizeY);
    GL.TexCoord2(0.50097656f, 0.50097656f);
    GL.Vertex2(-Display.Trig.Buckets[50] * AppContext.Map.PixelSizeX, needleLength * AppContext.Map.PixelSizeY);
    GL.End();
    GL.PopMatrix();
  }

  /// <summary>
  /// Runs only while the host lighting flag is on. It draws a frame at the top-left and then a
  /// clipped 80-unit map tile inside it, picked from the map cell and the current tool. Last it
  /// draws a small rotated marker at the frame's centre.
  /// </summary>
  public void DrawPlayerMarker(AppContext.WorldMap map)
  {
    if (!AppContext.GetInstance().GetHost().GetUseLighting())
    {
      return;
    }
    GL.Begin(PrimitiveType.Quads);
    GL.TexCoord2(0.8066406f, 0.4375f);
    GL.Vertex2(-1f + 20f * AppContext.Map.PixelSizeX, 1f - (20 + Display.Trig.Buckets[96]) * AppContext.Map.PixelSizeY);
    GL.TexCoord2(0.9941406f, 0.4375f);
    GL.Vertex2(-1f + (20 + Display.Trig.Buckets[96]) * AppContext.Map.PixelSizeX, 1f - (20 + Display.Trig.Buckets[96]) * AppContext.Map.PixelSizeY);
    GL.TexCoord2(0.9941406f, 0.25f);
    GL.Vertex2(-1f + (20 + Display.Trig.Buckets[96]) * AppContext.Map.PixelSizeX, 1f - 20f * AppContext.Map.PixelSizeY);
    GL.TexCoord2(0.8066406f, 0.25f);
    GL.Vertex2(-1f + 20f * AppContext.Map.PixelSizeX, 1f - 20f * AppContext.Map.PixelSizeY);
    GL.End();
    // Indexes 0 and 2 of the cell feed X and Y. Each tool in the switch shifts the sample origin,
    // and tools not listed, Pan among them, keep the plain cell minus 152.
    int tileX = map.GetCell()[0] - 152;
    int tileY = map.GetCell()[2] - 152;
    switch (AppContext.GetInstance().GetHost().Tool)
    {
      case EditTool.Scale:
        tileY -= 1024;
        break;
      case EditTool.Select:
        tileX -= 480;
        tileY -= 896;
        break;
      case EditTool.Paint:
        tileY -= 832;
        break;
      case EditTool.Erase:
        tileX -= 448;
        tileY -= 608;
        break;
      case EditTool.Move:
      case EditTool.MoveCopy:
        tileX -= 848;
        tileY -= 116;
        break;
      case EditTool.Pick:
        tileX -= 96;
        tileY -= 196;
        break;
      case EditTool.Fill:
        tileY -= 1024;
        break;
      case EditTool.Rectangle:
        tileX -= 512;
        break;
      case EditTool.Line:
      case EditTool.LineStrip:
        tileX -= 1024;
        break;
      case EditTool.Stamp:
        tileX -= 1024;
        tileY -= 1024;
        break;
      case EditTool.Height:
        tileY -= 1024;
        break;
      case EditTool.Rotate:
        tileX -= 512;
        break;
      case EditTool.Ellipse:
        tileX -= 1024;
        break;
      case EditTool.Polygon:
        tileX -= 920;
        tileY -= 880;
        break;
      case EditTool.Path:
        tileY -= 880;
        break;
      case EditTool.Flatten:
        tileX -= 1024;
        break;
      case EditTool.Text:
        tileX -= 1024;
        break;
      case EditTool.Measure:
        tileX -= 1024;
        tileY -= 1024;
        break;
      case EditTool.Raise:
      case EditTool.Lower:
        tileX -= 1024;
        tileY -= 1024;
        break;
      case EditTool.Smooth:
        tileY -= 1024;
        break;
      case EditTool.Noise:
        tileX -= 1024;
        break;
      case EditTool.Clone:
        tileX -= 1032;
        tileY -= 460;
        break;
    }
    // Shifting right by 2 divides by 4, rounding toward negative infinity for negative values.
    // Multiplying by 0.001953125 (1/512) turns the result into a texture coordinate. Example:
    // Scale tool with cell X 552 gives tileX 400, then 100, then 0.1953125.
    float texLeft = (tileX >> 2) * 0.001953125f;
    float texTop = (tileY >> 2) * 0.001953125f;
    RectangleF clip = new RectangleF(0f, 0f, 80f, 80f);
    // 0.15625 is 80 × 1/512, the texture width that matches the 80-unit clip.
    float texRight = texLeft + 0.15625f;
    float texBottom = texTop;
    // When the tile would run past 0.5, the coordinate is clamped and the drawn width shrinks by
    // the overshoot. Example: texLeft 0.4 gives texRight 0.55, an overshoot of 0.05 × 512 = 25.6,
    // so clip.Width becomes 54.4.
    if (texRight > 0.5f)
    {
      texRight = 0.5f;
      clip.Width = 80f - (texLeft + 0.15625f - 0.5f) / 0.001953125f;
    }
    // For a negative texTop the lower coordinate is clamped to 0, and the clip top moves down by
    // the same amount in units. Example: texTop -0.02 gives clip.Y 10.24 and a height of 69.76.
    if (texBottom < 0f)
    {
      texBottom = 0f;
      clip.Y = -texTop / 0.001953125f;
      clip.Height = 80f - clip.Y;
    }
    GL.Begin(PrimitiveType.Quads);
    GL.TexCoord2(texLeft, texTop + 0.65625f);
    // Each corner sits 20 pixels plus (8 + clip edge) × Offset from the top-left, so the tile
    // scales with Map.Offset while the 20-pixel margin stays fixed.
    GL.Vertex2(-1f + (20f + (8f + clip.X) * AppContext.Map.Offset) * AppContext.Map.PixelSizeX, 1f - (20f + (8f + clip.Bottom) * AppContext.Map.Offset) * AppContext.Map.PixelSizeY);
    GL.TexCoord2(texRight, texTop + 0.65625f);
    GL.Vertex2(-1f + (20f + (8f + clip.Right) * AppContext.Map.Offset) * AppContext.Map.PixelSizeX, 1f - (20f + (8f + clip.Bottom) * AppContext.Map.Offset) * AppContext.Map.PixelSizeY);
    GL.TexCoord2(texRight, texBottom + 0.5f);
    GL.Vertex2(-1f + (20f + (8f + clip.Right) * AppContext.Map.Offset) * AppContext.Map.PixelSizeX, 1f - (20f + (8f + clip.Y) * AppContext.Map.Offset) * AppContext.Map.PixelSizeY);
    GL.TexCoord2(texLeft, texBottom + 0.5f);
    GL.Vertex2(-1f + (20f + (8f + clip.X) * AppContext.Map.Offset) * AppContext.Map.PixelSizeX, 1f - (20f + (8f + clip.Y) * AppContext.Map.Offset) * AppContext.Map.PixelSizeY);
    GL.End();
    GL.PushMatrix();
    // The marker's half-size scales with Offset: Offset 2 gives 9 units each way before the
    // pixel-size scale.
    float markerSize = 4.5f * AppContext.Map.Offset;
    GL.Translate(-1f + (20 + Display.Trig.Buckets[48]) * AppContext.Map.PixelSizeX, 1f - (20 + Display.Trig.Buckets[48]) * AppContext.Map.PixelSizeY, 0f);
    GL.Scale(1f, AppContext.Map.AspectRatio, 1f);
    // The marker turns with ZoomLevel, offset by 180 degrees. It uses the same AspectRatio scale pair as
    // the needle to avoid shear.
    GL.Rotate((double)(AppContext.GetInstance().GetHost().ZoomLevel - 180f), new Vector3d(0d, 0d, 1d));
    GL.Scale(1f, 1f / AppContext.Map.AspectRatio, 1f);
    GL.Begin(PrimitiveType.Quads);
    GL.TexCoord2(0.9736328125, 0.9990234375);
    GL.Vertex2(-markerSize * AppContext.Map.PixelSizeX, -markerSize * AppContext.Map.PixelSizeY);
    GL.TexCoord2(0.9990234375, 0.9990234375);
    GL.Vertex2(markerSize * AppContext.Map.PixelSizeX, -markerSize * AppContext.Map.PixelSizeY);
    GL.TexCoord2(0.9990234375, 0.9736328125);
    GL.Vertex2(markerSize * AppContext.Map.PixelSizeX, markerSize * AppContext.Map.PixelSizeY);
    GL.TexCoord2(0.9736328125, 0.9736328125);
    GL.Vertex2(-markerSize * AppContext.Map.PixelSizeX, markerSize * AppContext.Map.PixelSizeY);
    GL.End();
    GL.PopMatrix();
  }

  /// <summary>
  /// Runs only while the host shadows flag is on. It draws bottom bars as four quads: a left block,
  /// a middle strip, a blended highlight, and a right block under the button strip.
  /// </summary>
  public void DrawStatusBars()
  {
    if (!AppContext.GetInstance().GetHost().GetUseShadows())
    {
      return;
    }
    GL.Begin(PrimitiveType.Quads);
    GL.TexCoord2(0.0009765625, 0.2451171875);
    GL.Vertex2(-1, -1);
    GL.TexCoord2(0.4990234375, 0.2451171875);
    GL.Vertex2(-1f + Display.Trig.Weights[256] * AppContext.Map.PixelSizeX, -1f);
    GL.TexCoord2(0.4990234375, 0.0009765625);
    GL.Vertex2(-1f + Display.Trig.Weights[256] * AppContext.Map.PixelSizeX, -1f + Display.Trig.Weights[126] * AppContext.Map.PixelSizeY);
    GL.TexCoord2(0.0009765625, 0.0009765625);
    GL.Vertex2(-1f, -1f + Display.Trig.Weights[126] * AppContext.Map.PixelSizeY);
    GL.End();
    GL.Begin(PrimitiveType.Quads);
    GL.TexCoord2(0.0009765625, 0.4541015625);
    GL.Vertex2(-1f + Display.Trig.Weights[256] * AppContext.Map.PixelSizeX, -1f);
    GL.TexCoord2(0.4990234375, 0.4541015625);
    GL.Vertex2(1f - Display.Trig.Weights[256] * AppContext.Map.PixelSizeX, -1f);
    GL.TexCoord2(0.4990234375, 0.2470703125);
    GL.Vertex2(1f - Display.Trig.Weights[256] * AppContext.Map.PixelSizeX, -1f + Display.Trig.Weights[107] * AppContext.Map.PixelSizeY);
    GL.TexCoord2(0.0009765625, 0.2470703125);
    GL.Vertex2(-1f + Display.Trig.Weights[256] * AppContext.Map.PixelSizeX, -1f + Display.Trig.Weights[107] * AppContext.Map.PixelSizeY);
    GL.End();
    // The highlight quad uses One / OneMinusSrcColor blending. The mode is then set to SrcAlpha /
    // OneMinusSrcAlpha, which the buttons and text drawn after this in OnRender use.
    GL.BlendFunc(BlendingFactorSrc.One, BlendingFactorDest.OneMinusSrcColor);
    GL.Begin(PrimitiveType.Quads);
    GL.TexCoord2(0.5927734375, 0.3642578125);
    GL.Vertex2(-1f + Display.Trig.Buckets[5] * AppContext.Map.PixelSizeX, -1f + Display.Trig.Buckets[17] * AppContext.Map.PixelSizeY);
    GL.TexCoord2(0.8037109375, 0.3642578125);
    GL.Vertex2(-1f + Display.Trig.Buckets[114] * AppContext.Map.PixelSizeX, -1f + Display.Trig.Buckets[17] * AppContext.Map.PixelSizeY);
    GL.TexCoord2(0.8037109375, 0.2568359375);
    GL.Vertex2(-1f + Display.Trig.Buckets[114] * AppContext.Map.PixelSizeX, -1f + Display.Trig.Buckets[73] * AppContext.Map.PixelSizeY);
    GL.TexCoord2(0.5927734375, 0.2568359375);
    GL.Vertex2(-1f + Display.Trig.Buckets[5] * AppContext.Map.PixelSizeX, -1f + Display.Trig.Buckets[73] * AppContext.Map.PixelSizeY);
    GL.End();
    GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
    GL.Begin(PrimitiveType.Quads);
    GL.TexCoord2(0.5009765625, 0.2451171875);
    // This quad uses ViewScaleX and ViewBounds instead of PixelSizeX, so its left edge lands on
    // the same Width - 256 base that OnResize gives the buttons.
    GL.Vertex2(-1f + (ViewBounds.Width - 256) * ViewScaleX, -1f);
    GL.TexCoord2(0.9990234375, 0.2451171875);
    GL.Vertex2(1f, -1f);
    GL.TexCoord2(0.9990234375, 0.0009765625);
    GL.Vertex2(1f, -1f + 126f * ViewScaleY);
    GL.TexCoord2(0.5009765625, 0.0009765625);
    GL.Vertex2(-1f + (ViewBounds.Width - 256) * ViewScaleX, -1f + 126f * ViewScaleY);
    GL.End();
  }

  public void OnShown()
  {
  }

  public void OnHidden()
  {
  }

  /// <summary>
  /// Scale and font size are reapplied on every call because textBuilder is shared. Each text line
  /// has the same gate as the graphic beside it.
  /// </summary>
  public void DrawHudText()
  {
    textBuilder.SetScaleX(AppContext.Map.PixelSizeX);
    textBuilder.SetScaleY(AppContext.Map.PixelSizeY);
    textBuilder.SetFontSize(Display.Trig.Buckets[9]);
    // The coordinate readout follows the minimap: it needs fog on and no right panel. Tools
    // missing from the switch leave both offsets at 0.
    if (ActiveRightPanel == null && AppContext.GetInstance().GetHost().GetUseFog())
    {
      int offsetX = 0;
      int offsetY = 0;
      switch (AppContext.GetInstance().GetHost().Tool)
      {
        case EditTool.Select:
          offsetX = -482;
          offsetY = -896;
          break;
        case EditTool.Move:
        case EditTool.MoveCopy:
          offsetX = -847;
          offsetY = -116;
          break;
        case EditTool.Rotate:
          offsetX = -512;
          break;
        case EditTool.Scale:
          offsetY = -1024;
          break;
        case EditTool.Paint:
          offsetX = 0;
          offsetY = -828;
          break;
        case EditTool.Erase:
          offsetX = -447;
          offsetY = -607;
          break;
        case EditTool.Fill:
          offsetY = -1024;
          break;
        case EditTool.Pick:
          offsetX = -96;
          offsetY = -195;
          break;
        case EditTool.Line:
          offsetX = -1024;
          break;
        case EditTool.Rectangle:
          offsetX = -512;
          break;
        case EditTool.Ellipse:
          offsetX = -1024;
          break;
        case EditTool.Polygon:
          offsetX = -919;
          offsetY = -881;
          break;
        case EditTool.Path:
          offsetY = -881;
          break;
        case EditTool.Pan:
          offsetX = 0;
          offsetY = 0;
          break;
        case EditTool.Text:
          offsetX = -1024;
          break;
        case EditTool.Measure:
          offsetX = -1024;
          offsetY = -1024;
          break;
        case EditTool.Height:
          offsetY = -1024;
          break;
        case EditTool.Raise:
        case EditTool.Lower:
          offsetX = -1024;
          offsetY = -1024;
          break;
        case EditTool.Smooth:
          offsetY = -1024;
          break;
        case EditTool.Flatten:
          offsetX = -1024;
          break;
        case EditTool.Noise:
          offsetX = -1024;
          break;
      }
      textBuilder.Position = new Vector3(1f - (20 + Display.Trig.Buckets[48]) * AppContext.Map.PixelSizeX, 1f - (20 + Display.Trig.Buckets[63]) * AppContext.Map.PixelSizeY, 0f);
      textBuilder.SetColor(new Vector4(1f, 0.9f, 0.8f, 0.65f));
      textBuilder.SetOutlineColor(new Vector4(0f, 0f, 0f, 0.35f));
      textBuilder.SetStyle(0);
      // Draws the offset cell X and Y, each formatted with the same lookup format string and
      // joined by a looked-up separator.
      Utl.DrawText((AppContext.Map.GetCell()[0] + offsetX).ToString(StringDecoder.LookupString(-1118859021)) + StringDecoder.LookupString(-1118858426) + (AppContext.Map.GetCell()[2] + offsetY).ToString(StringDecoder.LookupString(-1118859021)), textBuilder, AppContext.GetInstance().GetHost().Textures);
    }
    // The tool-name line follows the marker: it needs lighting on and no left panel, and is drawn
    // in white with a full-opacity outline.
    if (ActiveLeftPanel == null && AppContext.GetInstance().GetHost().GetUseLighting())
    {
      textBuilder.Position = new Vector3(-1f + (20 + Display.Trig.Buckets[48]) * AppContext.Map.PixelSizeX, 1f - (20 + Display.Trig.Buckets[98]) * AppContext.Map.PixelSizeY, 0f);
      textBuilder.SetColor(new Vector4(1f, 1f, 1f, 1f));
      textBuilder.SetOutlineColor(new Vector4(0f, 0f, 0f, 1f));
      textBuilder.SetStyle(1);
      // This looks up the current tool's numeric id as a key in ToolNames. An id missing from
      // ToolNames throws KeyNotFoundException.
      Utl.DrawText(AppContext.GetInstance().Localization.ToolNames[((int)AppContext.GetInstance().GetHost().Tool).ToString(StringDecoder.LookupString(-1118840505))].GetText(), textBuilder, AppContext.GetInstance().GetHost().Textures);
    }
  }
}
