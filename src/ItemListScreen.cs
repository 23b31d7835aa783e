/*
 * Shows a scrollable table of item tallies for one options entry and lets the user hand the chosen
 * item to the placement panel, beside a four-slot bar that holds picked units. SelectItem or
 * OnEnter rebuilds the tally list from the options entry for the selected key and the session
 * variant. Mouse moves and clicks then map pixel rows to list indexes, and DrawList renders the
 * visible rows plus a sprite preview of the chosen entry. EquipmentBar fills its slots from the
 * mouse's selected unit on left click and runs a held unit's action on right click. Both classes
 * answer hit tests through FindPiecesAt and GetLabelLayout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using Fendavio;

/// <summary>
/// Row geometry is shared by several methods: each row is 34 px tall and starts at panel Y 88.
/// HandleMouseMove, HandleMouseDown, FindPiecesAt and DrawList all derive a row as (Y - 88) / 34,
/// so a layout change must touch them together.
/// </summary>
public sealed class ItemListScreen : DialogScreen, IPieceHighlighter
{
    /// <summary>
    /// Key into the options collection whose CollectItems result fills the table; DrawList draws
    /// nothing while this key is absent from the options.
    /// </summary>
    private string _selectedKey = string.Empty;
    /// <summary>
    /// OnRender draws its two extra overlay quads only when this is Default, the enum's first
    /// member and so the field's initial value.
    /// </summary>
    private ViewMode _viewMode;

    #region tally table data
    /// <summary>
    /// Rebuilt whole by SelectItem and OnEnter; visible row r shows entry _scrollOffset + r.
    /// </summary>
    private List<ItemTooltip> _entityTallies;
    /// <summary>
    /// The tally that ConfirmSelection acts on, set by a row click or by DrawList's automatic pick.
    /// Highlighting compares Source.Id, so every visible entry sharing that id is drawn as
    /// selected.
    /// </summary>
    private ItemTooltip _selectedTally = null;
    /// <summary>
    /// Index of the first visible entry; SetScrollOffset keeps it at 0 or within 1..Count -
    /// _numRows.
    /// </summary>
    private int _scrollOffset = 0;
    /// <summary>
    /// Absolute index into EntityTallies of the chosen entry; -1 means none, and the next DrawList
    /// pass then picks the first visible row.
    /// </summary>
    private int _chosenIndex = -1;
    /// <summary>
    /// Visible row under the pointer (0 to 10), not an absolute list index; -1 when the pointer is
    /// outside the table.
    /// </summary>
    private int _hoveredRow = 0;
    #endregion

    /// <summary>
    /// Eleven rows of 34 px fill the table's 374 px height exactly.
    /// </summary>
    private int _numRows = 11;
    /// <summary>
    /// Panel-pixel area of the table; DrawList's dx 8, dy 88 and row width 158 repeat these values.
    /// </summary>
    private Rectangle _table = new Rectangle(8, 88, 158, 374);

    #region buttons
    public ButtonControl ConfirmButton, CancelButton, ActionButton, ScrollUpButton, ScrollDownButton;
    #endregion

    /// <summary>
    /// Each button gets its caption from the string table and one base texture region from the
    /// 512x1024 interface atlas. Panel_Clicked tells the buttons apart only by caption, so the five
    /// captions must differ.
    /// </summary>
    public ItemListScreen(PanelId id, Size size, MessageBoxButtons buttons, DockMode dock) : base(id, size, buttons, dock)
    {
        SetSelectedKey(string.Empty);
        // -1 makes the first DrawList pass pick the first visible row.
        ChosenIndex = -1;

        ConfirmButton = new ButtonControl(StringDecoder.LookupString(-1118857882), string.Empty, new RectangleF(204.68228f, 306.51086f, 76.25418f, 30.050083f), this, new ButtonControl.ClickHandler(Panel_Clicked), null);
        ConfirmButton.AddAnimatedRegion(ButtonControl.RegionLayer.Base, ButtonControl.ButtonState.ThreeStates, TextureAtlas.TextureSlot.Interface, new RectangleF(177.5f, 662.5f, 76, 30), 512, 1024);
        Items.Add(ConfirmButton);

        CancelButton = new ButtonControl(StringDecoder.LookupString(-1118859182), string.Empty, new RectangleF(204.68228f, 345.57596f, 76.25418f, 30.050083f), this, new ButtonControl.ClickHandler(Panel_Clicked), null);
        CancelButton.AddAnimatedRegion(ButtonControl.RegionLayer.Base, ButtonControl.ButtonState.ThreeStates, TextureAtlas.TextureSlot.Interface, new RectangleF(100.5f, 662.5f, 76, 30), 512, 1024);
        Items.Add(CancelButton);

        ActionButton = new ButtonControl(StringDecoder.LookupString(-1118859193), string.Empty, new RectangleF(251.83946f, 450.75125f, 39.130436f, 39.06511f), this, new ButtonControl.ClickHandler(Panel_Clicked), null);
        ActionButton.AddAnimatedRegion(ButtonControl.RegionLayer.Base, ButtonControl.ButtonState.ThreeStates, TextureAtlas.TextureSlot.Interface, new RectangleF(256.5f, 600.5f, 39, 39), 512, 1024);
        Items.Add(ActionButton);

        ScrollUpButton = new ButtonControl(StringDecoder.LookupString(-1118857876), string.Empty, new RectangleF(170.56856f, 76.12688f, 13.043478f, 17.028381f), this, new ButtonControl.ClickHandler(Panel_Clicked), null);
        ScrollUpButton.AddAnimatedRegion(ButtonControl.RegionLayer.Base, ButtonControl.ButtonState.ThreeStates, TextureAtlas.TextureSlot.Interface, new RectangleF(98.5f, 693.5f, 13, 17), 512, 1024);
        Items.Add(ScrollUpButton);

        ScrollDownButton = new ButtonControl(StringDecoder.LookupString(-1118857859), string.Empty, new RectangleF(170.56856f, 460.76794f, 13.043478f, 17.028381f), this, new ButtonControl.ClickHandler(Panel_Clicked), null);
        ScrollDownButton.AddAnimatedRegion(ButtonControl.RegionLayer.Base, ButtonControl.ButtonState.ThreeStates, TextureAtlas.TextureSlot.Interface, new RectangleF(112.5f, 693.5f, 13, 17), 512, 1024);
        Items.Add(ScrollDownButton);
    }

    public string GetSelectedKey()
    {
        return _selectedKey;
    }
    public void SetSelectedKey(string key)
    {
        _selectedKey = key;
    }
    public int GetScrollOffset()
    {
        return _scrollOffset;
    }
    /// <summary>
    /// Out-of-range values are ignored rather than clamped. With 15 entries and 11 rows, 0 to 4 are
    /// accepted; -1 and 5 leave the offset unchanged, so the scroll buttons stop at either end.
    /// With 11 or fewer entries only 0 passes.
    /// </summary>
    public void SetScrollOffset(int value)
    {
        if (value == 0 || (value > 0 && value <= EntityTallies.Count - _numRows))
        {
            _scrollOffset = value;
        }
    }
    private ItemTooltip SelectedTally { get => _selectedTally; set => _selectedTally = value; }
    private List<ItemTooltip> EntityTallies { get => _entityTallies; set => _entityTallies = value; }
    private int ChosenIndex { get => _chosenIndex; set => _chosenIndex = value; }
    private int HoveredRow { get => _hoveredRow; set => _hoveredRow = value; }

    /// <summary>
    /// Dispatches by comparing the clicked button's caption with the same string-table entries the
    /// constructor used.
    /// </summary>
    private void Panel_Clicked(ButtonControl button)
    {
        string caption = button.caption;
        if (caption == StringDecoder.LookupString(-1118857882))
        {
            ConfirmSelection();
        }
        else if (caption == StringDecoder.LookupString(-1118859182) || caption == StringDecoder.LookupString(-1118859193))
        {
            // The cancel and action buttons close this panel, whether the HUD opened it as its
            // left panel or its item-list button enabled it directly.
            AppContext.MainPanel.ClosePanel(PanelId.ItemList);
            SetEnabled(false);
        }
        else if (caption == StringDecoder.LookupString(-1118857876))
        {
            // At offset 0 this asks for -1, which SetScrollOffset rejects.
            SetScrollOffset(GetScrollOffset() - 1);
        }
        else if (caption == StringDecoder.LookupString(-1118857859))
        {
            SetScrollOffset(GetScrollOffset() + 1);
        }
    }

    /// <summary>
    /// Resets the chosen index and scroll before rebuilding the list. Offset 0 is always accepted,
    /// so the reset holds even though the old list is still in place when it runs. The item list
    /// panel and then the placement panel are shown.
    /// </summary>
    public void SelectItem(string key)
    {
        AppContext.MainPanel.ShowPanel(PanelId.ItemList);
        SetSelectedKey(key);
        ChosenIndex = -1;
        SetScrollOffset(0);
        AppContext.MainPanel.ShowPanel(PanelId.Placement);
        EntityTallies = AppContext.GetInstance().GetOptions()[key].CollectItems(AppContext.GetInstance().GetSession().GetVariant());
    }
    /// <summary>
    /// Same reset as SelectItem, but it reuses the stored key instead of taking a new one.
    /// </summary>
    public override void OnEnter()
    {
        ChosenIndex = -1;
        SetScrollOffset(0);
        EntityTallies = AppContext.GetInstance().GetOptions()[GetSelectedKey()].CollectItems(AppContext.GetInstance().GetSession().GetVariant());
    }
    public override void HandleMouseMove(MouseButtons buttons, Point location, int dx, int dy)
    {
        base.HandleMouseMove(buttons, location, dx, dy);

        // Hover tracking is frozen while the left button is held.
        if ((buttons & MouseButtons.Left) != MouseButtons.Left)
        {
            if (_table.Contains(location))
            {
                // Example: Y 160 gives (160 - 88) / 34 = 2. Rows past the list end can still be
                // hovered, but DrawList never draws them.
                int i = (location.Y - _table.Top) / 34;
                if (i != HoveredRow)
                {
                    HoveredRow = i;
                }
            }
            else if (-1 != HoveredRow)
            {
                HoveredRow = -1;
            }
        }
    }
    public override void HandleMouseDown(MouseButtons buttons, Point location)
    {
        base.HandleMouseDown(buttons, location);

        // A click selects only when the row maps to an existing entry. Example: offset 3, Y 130
        // gives row 1 and index 4. Clicks below the last entry keep the previous selection.
        if (buttons == MouseButtons.Left && IsEnabled() && _table.Contains(location))
        {
            int i = (location.Y - _table.Top) / 34;
            if (i + GetScrollOffset() < EntityTallies.Count)
            {
                ChosenIndex = i + GetScrollOffset();
                SelectedTally = EntityTallies[ChosenIndex];
            }
        }
    }
    /// <summary>
    /// Looks up the cached piece whose id matches the selected tally's source id. When it is found,
    /// the piece is wrapped in a new tally and cursor and passed to the placement screen's MoveTo.
    /// The placement panel is shown either way.
    /// </summary>
    public void ConfirmSelection()
    {
        PlacedPiece piece;
        if (SelectedTally != null && ResourceCache.Entries.TryGetValue(SelectedTally.Source.Id, out piece))
        {
            CursorState cursor = new CursorState(new ItemTooltip(piece));
            ((PlacementScreen)AppContext.Panels[PanelId.Placement]).MoveTo(cursor, null, true);
        }
        AppContext.MainPanel.ShowPanel(PanelId.Placement);
    }
    public override void OnRender(ViewerState state, float scale)
    {
        // Limits drawing to the panel, so -1..1 spans its content bounds and NormalizeX/NormalizeY
        // scale panel pixels into that range.
        GL.Viewport(ContentBounds);

        RenderState.BindTexture(TextureAtlas.TextureSlot.Interface);
        // Full-panel background quad from the interface atlas.
        GL.Begin(PrimitiveType.Quads);
        GL.TexCoord2(0.0009765625f, 0.5854492f);
        GL.Vertex2(-1, -1);
        GL.TexCoord2(0.58496094f, 0.5854492f);
        GL.Vertex2(1, -1);
        GL.TexCoord2(0.58496094f, 0.00048828125f);
        GL.Vertex2(1, 1);
        GL.TexCoord2(0.0009765625f, 0.00048828125f);
        GL.Vertex2(-1, 1);
        GL.End();

        if (_viewMode == ViewMode.Default)
        {
            GL.Begin(PrimitiveType.Quads);
            GL.TexCoord2(0.0009765625f, 0.62060547f);
            // Pixel Y maps as 1 - px * NormalizeY. This quad covers panel Y 37.06 to 72.12 px and
            // X 0 to 99.33 px.
            GL.Vertex2(-1f, 1f - 72.1202f * NormalizeY);
            GL.TexCoord2(0.19433594f, 0.62060547f);
            GL.Vertex2(-1f + 99.3311f * NormalizeX, 1f - 72.1202f * NormalizeY);
            GL.TexCoord2(0.19433594f, 0.5864258f);
            GL.Vertex2(-1f + 99.3311f * NormalizeX, 1f - 37.06177f * NormalizeY);
            GL.TexCoord2(0.0009765625f, 0.5864258f);
            GL.Vertex2(-1f, 1f - 37.06177f * NormalizeY);
            GL.End();
            GL.Begin(PrimitiveType.Quads);
            GL.TexCoord2(0.0009765625f, 0.76123047f);
            GL.Vertex2(-1f + 202.67558f * NormalizeX, 1f - 440.73456f * NormalizeY);
            GL.TexCoord2(0.15722656f, 0.76123047f);
            GL.Vertex2(-1f + 282.94315f * NormalizeX, 1f - 440.73456f * NormalizeY);
            GL.TexCoord2(0.15722656f, 0.7270508f);
            GL.Vertex2(-1f + 282.94315f * NormalizeX, 1f - 405.67612f * NormalizeY);
            GL.TexCoord2(0.0009765625f, 0.7270508f);
            GL.Vertex2(-1f + 202.67558f * NormalizeX, 1f - 405.67612f * NormalizeY);
            GL.End();
        }

        // Buttons are drawn after the background so they appear on top of it.
        ConfirmButton.Draw(NormalizeX, NormalizeY, 1f);
        CancelButton.Draw(NormalizeX, NormalizeY, 1f);
        ActionButton.Draw(NormalizeX, NormalizeY, 1f);
        ScrollUpButton.Draw(NormalizeX, NormalizeY, 1f);
        ScrollDownButton.Draw(NormalizeX, NormalizeY, 1f);

        // The list and preview come last so they overlay everything else.
        DrawList(state);
    }
    private void DrawList(ViewerState state)
    {
        // Guards against a key with no options entry, for example the empty key set in the
        // constructor.
        if (!AppContext.GetInstance().GetOptions().ContainsKey(GetSelectedKey()))
        {
            return;
        }

        // row counts drawn rows and i counts consumed entries; both start at 0 and advance
        // together.
        int row = 0;
        int i = 0,
            dx = 8,
            dy = 88;

        Utl.TextBuilder textBuilder = new Utl.TextBuilder();
        textBuilder.SetColor(new Vector4(1f, 1f, 1f, 1f));
        textBuilder.SetOutlineColor(new Vector4(0f, 0f, 0f, 1f));
        // The font is sized by Zoom. Scaling by 1 / half-width and 1 / half-height turns
        // pixel-sized glyphs into viewport units.
        textBuilder.SetFontSize((int)(9f * Zoom));
        float width = ContentBounds.Width / 2f, height = ContentBounds.Height / 2f;
        textBuilder.SetScaleX(1f / width);
        textBuilder.SetScaleY(1f / height);

        ItemTooltip tally;
        // Stops after 11 rows or at the list end. Example: 13 entries at offset 4 draw entries 4
        // to 12, which is 9 rows.
        for (; row < _numRows && EntityTallies.Count > GetScrollOffset() + i; row++)
        {
            tally = EntityTallies[GetScrollOffset() + i];
            i++;
            // Picks the first visible entry when nothing is chosen. ChosenIndex is then set, so
            // this happens at most once per reset.
            if (ChosenIndex == -1)
            {
                SelectedTally = tally;
                ChosenIndex = EntityTallies.IndexOf(tally);
            }

            // Row r spans panel Y 88 + 34r to 88 + 34(r + 1); for r = 2 that is 156 to 190 px.
            float rowTop = 1f - (dy + 34 * row) * NormalizeY;
            float rowBottom = 1f - (dy + 34 * (row + 1)) * NormalizeY;
            float rowRight = -1f + (dx + 158) * NormalizeX;
            float rowLeft = -1f + dx * NormalizeX;
            // Texturing is switched off for the flat-colour quad and back on afterwards, because
            // the text calls below need it. The selected fill uses higher alphas (0.4 at the
            // bottom, 0.6 at the top) than the hover fill.
            if (tally.Source.Id == SelectedTally.Source.Id)
            {
                GL.Disable(EnableCap.Texture2D);
                GL.Begin(PrimitiveType.Quads);
                GL.Color4(0.19921875, 0.19921875, 153d, 0.4);
                GL.Vertex2(-1f + dx * Zoom / width, rowBottom);
                GL.Vertex2(rowRight, rowBottom);
                GL.Color4(0.19921875, 0.19921875, 204d, 0.6);
                GL.Vertex2(rowRight, rowTop);
                GL.Vertex2(rowLeft, rowTop);
                GL.End();
                GL.Enable(EnableCap.Texture2D);
            }
            else if (row == HoveredRow)
            {
                GL.Disable(EnableCap.Texture2D);
                GL.Begin(PrimitiveType.Quads);
                GL.Color4(0.19921875, 0.19921875, 153d, 0.2);
                GL.Vertex2(rowLeft, rowBottom);
                GL.Vertex2(rowRight, rowBottom);
                GL.Color4(0.19921875, 0.19921875, 204d, 0.4);
                GL.Vertex2(rowRight, rowTop);
                GL.Vertex2(rowLeft, rowTop);
                GL.End();
                GL.Enable(EnableCap.Texture2D);
            }

            textBuilder.SetAlignment(Utl.TextAlignment.Left);
            // Each row has two text lines. The name sits at (10, 90 + 34r) px. A localized label
            // at x 74 and the right-aligned quantity at x 164 share the second line at 105 + 34r.
            // Casting to int after scaling by Zoom snaps the text to whole pixels.
            textBuilder.Position = new Vector3(-1f + (int)(10f * Zoom) / width, 1f - (int)((90 + 34 * row) * Zoom) / height, 0f);
            Utl.DrawText(tally.Source.GetName(), textBuilder, state.Textures);
            textBuilder.Position = new Vector3(-1f + (int)(74f * Zoom) / width, 1f - (int)((105 + 34 * row) * Zoom) / height, 0f);
            Utl.DrawText(AppContext.GetInstance().Localization.Texts[StringDecoder.LookupString(-1118857908)].GetText(), textBuilder, state.Textures);
            textBuilder.Position = new Vector3(-1f + (int)(164f * Zoom) / width, 1f - (int)((105 + 34 * row) * Zoom) / height, 0f);
            textBuilder.SetAlignment(Utl.TextAlignment.Right);
            Utl.DrawText(tally.Quantity.ToString(), textBuilder, state.Textures);
        }

        // Still -1 only when the loop drew no rows, for example with an empty list.
        if (ChosenIndex == -1)
        {
            return;
        }

        ItemTooltip selected = EntityTallies[ChosenIndex];
        SpriteSheetInfo sheet = selected.Source.Sprite;
        // sheet.Rows is used as a cell index in a grid eight cells wide with 32 px cells;
        // 0.00390625 is 1/256. Example: Rows 10 gives u = 2 * 32 / 256 = 0.25 and v = 1 * 32 / 256
        // = 0.125.
        double u = sheet.Rows % 8 * 32 * 0.00390625f;
        double v = sheet.Rows / 8 * 32 * 0.00390625f;
        // The preview is drawn at the cell's full pixel size from (212, 101) px and is not scaled
        // by Zoom.
        int pixelWidth = sheet.CellSize.Width * 32;
        int pixelHeight = sheet.CellSize.Height * 32;
        double texWidth = pixelWidth * 0.00390625f;
        double texHeight = pixelHeight * 0.00390625f;

        RenderState.BindTexture(sheet.Columns, false, true, false);
        GL.Begin(PrimitiveType.Quads);
        GL.TexCoord2(u, v);
        GL.Vertex2(-1f + 212f * NormalizeX, 1f - (101 + pixelHeight) * NormalizeY);
        GL.TexCoord2(u + texWidth, v);
        GL.Vertex2(-1f + (212 + pixelWidth) * NormalizeX, 1f - (101 + pixelHeight) * NormalizeY);
        GL.TexCoord2(u + texWidth, v + texHeight);
        GL.Vertex2(-1f + (212 + pixelWidth) * NormalizeX, 1f - 101f * NormalizeY);
        GL.TexCoord2(u, v + texHeight);
        GL.Vertex2(-1f + 212f * NormalizeX, 1f - 101f * NormalizeY);
        GL.End();

        // The chosen entry's quantity is repeated beside the preview, right-aligned at (290, 280)
        // px.
        textBuilder.Position = new Vector3(-1f + 290f * Zoom / width, 1f - 280f * Zoom / height, 0f);
        textBuilder.SetFontSize((int)(9f * Zoom));
        textBuilder.SetAlignment(Utl.TextAlignment.Right);
        Utl.DrawText(selected.Quantity.ToString(), textBuilder, state.Textures);
    }
    /// <summary>
    /// X is fixed at 230 px. Y comes from cursor.bounds.Y, which FindPiecesAt sets to the bottom of
    /// the hit row.
    /// </summary>
    public MouseSelectionHandler.LabelLayout GetLabelLayout(CursorState cursor, float scaleX, float scaleY)
    {
        return new MouseSelectionHandler.LabelLayout(-1f + 230f * Zoom * scaleX, 1f - cursor.bounds.Y * Zoom * scaleY, Utl.DropResult.Valid);
    }
    /// <summary>
    /// Writes at most one cursor into results[0] and returns how many it wrote (0 or 1), so callers
    /// must pass an array of at least one element.
    /// </summary>
    int IPieceHighlighter.FindPiecesAt(Point point, CursorState[] results)
    {
        if (_table.Contains(point))
        {
            int r = (point.Y - _table.Top) / 34;
            if (GetScrollOffset() + r < EntityTallies.Count)
            {
                ItemTooltip tally = EntityTallies[GetScrollOffset() + r];
                results[0] = new CursorState(tally);
                // Bounds are placed one row lower than the hit row ((r + 1) * 34); GetLabelLayout
                // uses bounds.Y for the label height.
                results[0].bounds = new Rectangle(_table.X, _table.Y + (r + 1) * 34, 158, 34);
                return 1;
            }
        }
        return 0;
    }
    /// <summary>
    /// Only Default changes rendering in OnRender.
    /// </summary>
    public enum ViewMode
    {
        Default,
        Filter
    }
}
public sealed partial class EquipmentBar : DialogScreen, IPieceHighlighter
{
    /// <summary>
    /// Four 32 px slots side by side at X 5, 37, 69 and 101; each is keyed by a string-table entry.
    /// </summary>
    private Slot firstSlot = new Slot(StringDecoder.LookupString(-1118857903), new Rectangle(5, 0, 32, 32));
    private Slot secondSlot = new Slot(StringDecoder.LookupString(-1118857947), new Rectangle(37, 0, 32, 32));
    private Slot thirdSlot = new Slot(StringDecoder.LookupString(-1118857943), new Rectangle(69, 0, 32, 32));
    private Slot fourthSlot = new Slot(StringDecoder.LookupString(-1118857923), new Rectangle(101, 0, 32, 32));
    /// <summary>
    /// The union of the four slots; hit tests check it before testing single slots.
    /// </summary>
    private Rectangle controls = new Rectangle(5, 0, 128, 32);

    /// <summary>
    /// Holds the same Slot objects as the four fields, so a change made through either is seen by
    /// both.
    /// </summary>
    public Slot[] slots = new Slot[4];

    public EquipmentBar(PanelId id, Size size, MessageBoxButtons buttons, DockMode dock) : base(id, size, buttons, dock)
    {
        slots[0] = firstSlot;
        slots[1] = secondSlot;
        slots[2] = thirdSlot;
        slots[3] = fourthSlot;
    }

    /// <summary>
    /// Accepts a unit when its source has the Equippable flag or carries one of two specific ids.
    /// </summary>
    private static bool IsEquippable(ItemTooltip unit)
    {
        return (unit.Source.Flags & ActorFlags.Equippable) != 0 || unit.Source.Id == 2817 || unit.Source.Id == 2821;
    }

    /// <summary>
    /// Stores the cursor in the first slot whose key matches. Nothing happens if the unit is not
    /// equippable or no key matches. Setting cursor.bounds to the slot lets GetLabelLayout centre
    /// the label over that slot.
    /// </summary>
    public void AssignToSlot(string key, CursorState cursor)
    {
        if (IsEquippable(cursor.Unit))
        {
            for (int i = 0; i < slots.Length; i++)
            {
                if (slots[i].key == key)
                {
                    cursor.bounds = slots[i].bounds;
                    slots[i].item = cursor;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Each filled slot draws its unit's sprite cell over the slot rectangle, scaled by Zoom. The
    /// texture coordinates use the same eight-wide, 1/256 cell maths as ItemListScreen's preview.
    /// </summary>
    public override void OnRender(ViewerState state, float scale)
    {
        GL.Viewport(ContentBounds);
        GL.MatrixMode(MatrixMode.Modelview);
        GL.LoadIdentity();

        float width = ContentBounds.Width / 2f, height = ContentBounds.Height / 2f;

        foreach (Slot slot in slots)
        {
            if (slot.item != null)
            {
                SpriteSheetInfo sheet = slot.item.Unit.Source.Sprite;
                double x = sheet.Rows % 8 * 32 * 0.00390625f,
                    y = sheet.Rows / 8 * 32 * 0.00390625f;
                double texWidth = sheet.CellSize.Width * 32 * 0.00390625f;
                double texHeight = sheet.CellSize.Height * 32 * 0.00390625f;
                float left = -1f + (int)(slot.bounds.X * Zoom) / width;
                float right = -1f + (int)(slot.bounds.Right * Zoom) / width;
                float bottom = 1f - (int)(slot.bounds.Bottom * Zoom) / height;
                float top = 1f - (int)(slot.bounds.Y * Zoom) / height;

                RenderState.BindTexture(sheet.Columns, false, true, false);
                GL.Begin(PrimitiveType.Quads);
                GL.TexCoord2(x, y);
                GL.Vertex2(left, bottom);
                GL.TexCoord2(x + texWidth, y);
                GL.Vertex2(right, bottom);
                GL.TexCoord2(x + texWidth, y + texHeight);
                GL.Vertex2(right, top);
                GL.TexCoord2(x, y + texHeight);
                GL.Vertex2(left, top);
                GL.End();
            }
        }
    }
    /// <summary>
    /// Only clicks inside the slot strip are handled. Left click copies the mouse's selected unit
    /// into the hit slot, and right click runs the unit held by the hit slot.
    /// </summary>
    public override void HandleMouseDown(MouseButtons buttons, Point location)
    {
        if (controls.Contains(location))
        {
            if (buttons == MouseButtons.Left)
            {
                // A fresh cursor wraps the selected unit, so the slot never shares the mouse's own
                // cursor object.
                CursorState cursor = AppContext.MainPanel.Mouse.GetSelectedUnit() != null ? new CursorState(AppContext.MainPanel.Mouse.GetSelectedUnit().Unit) : null;
                if (cursor == null)
                {
                    Logger.GetInstance().Write(Logger.LogLevel.Warning, StringDecoder.LookupString(-1118857983), StringDecoder.LookupString(-1118857966), StringDecoder.LookupString(-1118857775), StringDecoder.LookupString(-1118857809), 129);
                }
                Rectangle slotBounds = default(Rectangle);

                // A null cursor passes this test, so a left click with nothing selected empties
                // the hit slot. A non-equippable unit leaves every slot unchanged.
                if (cursor == null || IsEquippable(cursor.Unit))
                {
                    if (firstSlot.IsArea(location))
                    {
                        firstSlot.item = cursor;
                        slotBounds = firstSlot.bounds;
                    }
                    else if (secondSlot.IsArea(location))
                    {
                        secondSlot.item = cursor;
                        slotBounds = secondSlot.bounds;
                    }
                    else if (thirdSlot.IsArea(location))
                    {
                        thirdSlot.item = cursor;
                        slotBounds = thirdSlot.bounds;
                    }
                    else if (fourthSlot.IsArea(location))
                    {
                        fourthSlot.item = cursor;
                        slotBounds = fourthSlot.bounds;
                    }
                }

                // A click inside the strip that hits no slot, or that carries a non-equippable
                // unit, leaves slotBounds as the empty default rectangle.
                if (cursor != null)
                {
                    // When no slot was hit, slotBounds stays the default empty rectangle.
                    cursor.bounds = slotBounds;
                    return;
                }
            }
            else if (buttons == MouseButtons.Right)
            {
                // Right click on an empty slot does nothing because of the null-conditional call.
                if (firstSlot.IsArea(location))
                {
                    firstSlot.item?.Unit.HandleAction();
                    return;
                }
                if (secondSlot.IsArea(location))
                {
                    secondSlot.item?.Unit.HandleAction();
                    return;
                }
                if (thirdSlot.IsArea(location))
                {
                    thirdSlot.item?.Unit.HandleAction();
                    return;
                }
                if (fourthSlot.IsArea(location))
                {
                    fourthSlot.item?.Unit.HandleAction();
                }
            }
        }
    }
    /// <summary>
    /// X is the horizontal centre of the cursor's bounds offset by ViewBounds.X; for slot bounds
    /// 37..69 the centre is 53. Y sits 32 px from ViewBounds.Y. Both are truncated or scaled by
    /// Zoom before mapping to viewport units.
    /// </summary>
    MouseSelectionHandler.LabelLayout IPieceHighlighter.GetLabelLayout(CursorState cursor, float scaleX, float scaleY)
    {
        float x = -1f + (ViewBounds.X + (cursor.bounds.Right + cursor.bounds.X) / 2) * Zoom * scaleX;
        float y = -1f + (int)((ViewBounds.Y + 32) * Zoom) * scaleY;
        return new MouseSelectionHandler.LabelLayout(x, y, Utl.DropResult.Valid);
    }
    /// <summary>
    /// Reports the item of the slot under the point. It returns 1 only when results[0] is non-null
    /// after the slot checks and 0 outside the strip.
    /// </summary>
    int IPieceHighlighter.FindPiecesAt(Point point, CursorState[] results)
    {
        if (controls.Contains(point))
        {
            if (firstSlot.IsArea(point))
            {
                results[0] = firstSlot.item;
            }
            else if (secondSlot.IsArea(point))
            {
                results[0] = secondSlot.item;
            }
            else if (thirdSlot.IsArea(point))
            {
                results[0] = thirdSlot.item;
            }
            else if (fourthSlot.IsArea(point))
            {
                results[0] = fourthSlot.item;
            }

            if (results[0] != null)
            {
                return 1;
            }
        }
        return 0;
    }
    public sealed partial class Slot
    {
        public string key;
        public Rectangle bounds;
        public CursorState item;
        public Slot(string slotKey, Rectangle area)
        {
            key = slotKey;
            bounds = area;
        }
    }
}
