/*
 * Keeps a list of items placed on a grid of 32-unit cells and acts as the drop and highlight
 * target for the shared mouse selection. Drops, swaps and removals arrive through the ActionTarget
 * methods. TryPlaceAt snaps a point to a cell, and TryPlaceItemInCell checks fit and collisions
 * before writing the item's bounds and cell. PlacedItems is the single list used for collisions,
 * overlap counts, hit tests and drawing, so an item takes part in these only once it is in that
 * list. OnRender draws the background, the back-button art and every placed item with its label.
 */
using Fendavio;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

public sealed class ItemPlacementScene : DialogScreen, IPieceHighlighter, ActionTarget
{
    ButtonControl BackButton;
    public bool IsDirty;
    /// <summary>
    /// Every item on the grid, each holding its own bounds in layout units; each query here
    /// searches the list linearly.
    /// </summary>
    public List<CursorState> PlacedItems = new List<CursorState>();
    public ItemPlacementScene(PanelId id, Size size, MessageBoxButtons buttons, DockMode dock) : base(id, size, buttons, dock)
    {
        this.BackButton = new ButtonControl(StringDecoder.LookupString(-1118859193), string.Empty, new RectangleF(252.8428f, 449.74957f, 39.130436f, 39.06511f), this, Back_Click, null);
        this.BackButton.AddAnimatedRegion(ButtonControl.RegionLayer.Background, ButtonControl.ButtonState.Hover, TextureAtlas.TextureSlot.PlacementScreen, new RectangleF(54.5f, 664.5f, 39f, 39f), 512, 1024);
        this.Items.Add(this.BackButton);

        this.TextBuilder.SetColor(new Vector4(1f, 1f, 1f, 1f));
        this.TextBuilder.SetOutlineColor(new Vector4(0f, 0f, 0f, 1f));
        this.TextBuilder.SetDrop(Utl.DropResult.None);
    }
    /// <summary>
    /// A drop point outside this 300 by 600 window is rejected at once, and FindOverlaps reports
    /// nothing for it.
    /// </summary>
    static readonly Rectangle MapWindowBounds = new Rectangle(0, 0, 300, 600);
    /// <summary>
    /// The play area is 288 by 320 starting at (6, 75), which gives 9 columns by 10 rows of 32-unit
    /// cells. A placement must fit wholly inside it.
    /// </summary>
    public static readonly Rectangle PlayAreaBounds = new Rectangle(6, 75, 288, 320);

    /// <summary>
    /// Centres the label horizontally on the item and sets it 8 units above the item's top.
    /// Example: bounds X 38 and Width 64 give a centre of (102 + 38) / 2 = 70, before the view
    /// offset and zoom are applied.
    /// </summary>
    MouseSelectionHandler.LabelLayout IPieceHighlighter.GetLabelLayout(CursorState item, float stepX, float stepY)
    {
        float x = -1 + (this.ViewBounds.X + ((item.bounds.Right + item.bounds.X) / 2)) * this.Zoom * stepX;
        // The y value is truncated to a whole number after zoom, while x is not.
        float y = 1 - ((int)((item.bounds.Y - 8) * this.Zoom)) * stepY;
        return new MouseSelectionHandler.LabelLayout(x, y, Utl.DropResult.Centered);
    }
    Rectangle ActionTarget.GetGridBounds()
    {
        return PlayAreaBounds;
    }
    bool ActionTarget.ReleasePiece(CursorState item)
    {
        return true;
    }
    bool ActionTarget.TryPlace(Point location, CursorState item)
    {
        // A drop is added to PlacedItems only when the drag began in another panel; for a drag
        // that began here, the list is left as it is.
        if (this.TryPlaceAt(item, location))
        {
            if (AppContext.MainPanel.Mouse.sourcePanel != this.Id)
                this.PlacedItems.Add(item);
            return true;
        }
        return false;
    }
    bool ActionTarget.TrySwap(Point dropPoint, Point origin, CursorState item, CursorState target)
    {
        MouseSelectionHandler selection = AppContext.MainPanel.Mouse;
        // Restricted items, or items with a combat flag, are never moved here. When the hit
        // resolves to Accepted, a confirm dialog opens instead, and false is returned in every such
        // case.
        if ((HitResolver.FlagFromCode(item.Unit.Source.Id) & HitResolver.PieceFlagMask.Restricted) != 0)
        {
            if (HitResolver.ResolveHit(target.Unit, item.Unit) == HitResolver.PieceFlagResult.Accepted)
                ((ConfirmDialog)AppContext.Panels[PanelId.Confirm]).StartAction(target, item);
            return false;
        }
        if (CombatRules.ToFlag(item.Unit.Source.Id) != 0)
        {
            if (CombatRules.ResolveHit(target.Unit, item.Unit) == CombatRules.ActionResult.Accepted)
                ((ConfirmDialog)AppContext.Panels[PanelId.Confirm]).StartAction(target, item);
            return false;
        }
        // The previous state is read before CompleteMove runs, since that call may change
        // sourcePanel.
        PanelId previousState = AppContext.MainPanel.Mouse.sourcePanel;
        // The move is completed before the new place is tried. True is returned even when
        // TryPlaceAt fails, so the selection treats the swap as done.
        selection.CompleteMove(origin, target, item);
        if (TryPlaceAt(item, dropPoint) && previousState != this.Id)
            this.PlacedItems.Add(item);
        return true;
    }
    void ActionTarget.RemovePiece(CursorState item)
    {
        RemoveItem(item);
    }
    /// <summary>
    /// The caption is checked against the same looked-up string given to BackButton, so a button
    /// with any other caption does nothing here.
    /// </summary>
    void Back_Click(ButtonControl sender)
    {
        if (sender.caption == StringDecoder.LookupString(-1118859193))
            AppContext.MainPanel.ShowPanel(PanelId.ItemPlacement);
    }
    /// <summary>
    /// Snaps a drop point to a cell: the item is centred on the point, 16 is added so the top-left
    /// rounds to the nearest cell, and the play-area origin is taken off. Example: a 32 by 32 item
    /// dropped at (100, 150) gives column (100 - 16 + 16 - 6) / 32 = 2 and row (150 - 16 + 16 - 75)
    /// / 32 = 2.
    /// </summary>
    bool TryPlaceAt(CursorState item, Point location)
    {
        if (!ItemPlacementScene.MapWindowBounds.Contains(location)) return false;
        if (ItemPlacementScene.PlayAreaBounds.Contains(location))
        {
            // Integer division truncates toward zero, so a small negative numerator near the left
            // or top edge still gives 0. TryPlaceItemInCell then decides whether the item fits.
            int column = (location.X - (item.bounds.Width / 2) + 16 - ItemPlacementScene.PlayAreaBounds.X) / 32;
            int row = (location.Y - (item.bounds.Height / 2) + 16 - ItemPlacementScene.PlayAreaBounds.Y) / 32;
            return TryPlaceItemInCell(item, column, row, null);
        }
        return false;
    }
    public bool TryMoveItemToCell(CursorState item, int column, int row)
    {
        // The item is added to PlacedItems before the placement is tried, so it stays in the list
        // even if the placement fails; an item already in the list is not added again.
        if (!this.PlacedItems.Contains(item))
            this.PlacedItems.Add(item);
        return TryPlaceItemInCell(item, column, row, null);
    }
    /// <summary>
    /// Places the item in a cell only if its whole rectangle lies inside the play area and overlaps
    /// no other placed item; on failure the item is not changed. Example: a 64-wide item at column
    /// 8 starts at 6 + 256 = 262 and ends at 326, past the right edge at 294, so it is refused.
    /// </summary>
    public bool TryPlaceItemInCell(CursorState item, int column, int row, CursorState ignoredItem)
    {
        Rectangle nextLocation = new Rectangle(
            ItemPlacementScene.PlayAreaBounds.X + (column * 32),
            ItemPlacementScene.PlayAreaBounds.Y + (row * 32),
            item.bounds.Width,
            item.bounds.Height);
        if (!ItemPlacementScene.PlayAreaBounds.Contains(nextLocation)) return false;
        foreach (CursorState other in this.PlacedItems)
        {
            // The item itself, the unit held by the mouse and ignoredItem are left out of the
            // collision test, so an item can be dropped over its own old place.
            if (other != item && other != AppContext.MainPanel.Mouse.GetSelectedUnit() && other != ignoredItem && other.bounds.IntersectsWith(nextLocation))
                return false;
        }
        // Bounds are written in layout units and position in cell numbers. Kind becomes Placed
        // only on success.
        item.bounds.X = ItemPlacementScene.PlayAreaBounds.X + (column * 32);
        item.bounds.Y = ItemPlacementScene.PlayAreaBounds.Y + (row * 32);
        item.position.X = column;
        item.position.Y = row;
        item.kind = CursorState.PlacementMode.Placed;
        return true;
    }
    /// <summary>
    /// Removes the first matching entry; an item not in the list leaves the list unchanged.
    /// </summary>
    void RemoveItem(CursorState item)
    {
        this.PlacedItems.Remove(item);
    }
    public override void OnRender(ViewerState state, float delta)
    {
        RenderState.BindTexture(TextureAtlas.TextureSlot.PlacementScreen);
        GL.Viewport(this.ContentBounds);

        GL.Begin(PrimitiveType.Quads);
        GL.TexCoord2(2 / 2048f, 1199 / 2048f); GL.Vertex2(-1, -1);
        GL.TexCoord2(1198 / 2048f, 1199 / 2048f); GL.Vertex2(1, -1);
        GL.TexCoord2(1198 / 2048f, 1 / 2048f); GL.Vertex2(1, 1);
        GL.TexCoord2(2 / 2048f, 1 / 2048f); GL.Vertex2(-1, 1);
        GL.End();

        // This fixed quad draws back-button art from atlas texels 10 to 182 across and 1329 to
        // 1417 down, over layout x 248.83 to 291.97 and y 449.75 to 493.82.
        GL.Begin(PrimitiveType.Quads);
        GL.TexCoord2(10 / 2048f, 1417 / 2048f); GL.Vertex2(-1 + 248.82944f * this.NormalizeX, 1 - 493.82303f * this.NormalizeY);
        GL.TexCoord2(182 / 2048f, 1417 / 2048f); GL.Vertex2(-1 + 291.97324f * this.NormalizeX, 1 - 493.82303f * this.NormalizeY);
        GL.TexCoord2(182 / 2048f, 1329 / 2048f); GL.Vertex2(-1 + 291.97324f * this.NormalizeX, 1 - 449.74957f * this.NormalizeY);
        GL.TexCoord2(10 / 2048f, 1329 / 2048f); GL.Vertex2(-1 + 248.82944f * this.NormalizeX, 1 - 449.74957f * this.NormalizeY);
        GL.End();

        this.BackButton.Draw(this.NormalizeX, this.NormalizeY, 1f);

        this.DrawItems(state);
    }
    void DrawItems(ViewerState state)
    {
        // One layout pixel of the content viewport spans 2 / width in clip space; this step sets
        // the label scale and position.
        float stepX = 2f / this.ContentBounds.Width; float stepY = 2f / this.ContentBounds.Height;
        foreach (CursorState item in this.PlacedItems)
        {
            // The item held by the mouse and any hidden item are skipped.
            if (AppContext.MainPanel.Mouse.GetSelectedUnit() != item && item.isVisible)
            {
                // Sprite.Rows picks a 32-unit cell in a 256-unit texture that is 8 cells wide.
                // Example: Rows 11 gives column 3 and row 1, so u = 96 / 256 = 0.375 and v =
                // 0.125.
                double u = (item.Unit.Source.Sprite.Rows % 8) * 32 * (1f / 256);
                double v = (item.Unit.Source.Sprite.Rows / 8) * 32 * (1f / 256);
                RenderState.BindTexture(item.Unit.Source.Sprite.Columns, false, true, false);

                ConfirmDialog confirm = AppContext.Panels[PanelId.Confirm] as ConfirmDialog;
                // The item the enabled confirm dialog is handling fades with GetTimeScale, down to
                // half alpha at a scale of 1. Modulate makes the vertex alpha apply to the
                // texture.
                if (AppContext.Panels[PanelId.Confirm].IsEnabled() && item == confirm.SourceUnit)
                {
                    GL.Color4(1f, 1f, 1f, 1f - state.GetTimeScale() * 0.5f);
                    GL.TexEnv(TextureEnvTarget.TextureEnv, TextureEnvParameter.TextureEnvMode, (float)TextureEnvMode.Modulate);
                }

                GL.Begin(PrimitiveType.Quads);

                GL.TexCoord2(u, v);
                GL.Vertex2(-1 + item.bounds.X * this.NormalizeX, 1 - item.bounds.Bottom * this.NormalizeY);
                GL.TexCoord2(u + (item.Unit.Source.Sprite.CellSize.Width * 32 * (1f / 256)), v);
                GL.Vertex2(-1 + item.bounds.Right * this.NormalizeX, 1 - item.bounds.Bottom * this.NormalizeY);
                GL.TexCoord2(u + (item.Unit.Source.Sprite.CellSize.Width * 32 * (1f / 256)), v + (item.Unit.Source.Sprite.CellSize.Height * 32 * (1f / 256)));
                GL.Vertex2(-1 + item.bounds.Right * this.NormalizeX, 1 - item.bounds.Y * this.NormalizeY);
                GL.TexCoord2(u, v + (item.Unit.Source.Sprite.CellSize.Height * 32 * (1f / 256)));
                GL.Vertex2(-1 + item.bounds.X * this.NormalizeX, 1 - item.bounds.Y * this.NormalizeY);

                GL.End();

                if (AppContext.Panels[PanelId.Confirm].IsEnabled() && item == confirm.SourceUnit)
                {
                    // Replace is restored so that later items draw with their own texture colour.
                    GL.TexEnv(TextureEnvTarget.TextureEnv, TextureEnvParameter.TextureEnvMode, (float)TextureEnvMode.Replace);
                }
                string damageLabel = string.Empty;
                // The damage label stays empty unless StackCount is above 0 and the type is one
                // of the four listed kinds.
                if (item.Unit.StackCount > 0)
                {
                    switch (item.Unit.Element)
                    {
                        case DamageKind.Physical: damageLabel = string.Format(StringDecoder.LookupString(-1118858226), item.Unit.StackCount); break;
                        case DamageKind.Fire: damageLabel = string.Format(StringDecoder.LookupString(-1118858224), item.Unit.StackCount); break;
                        case DamageKind.Cold: damageLabel = string.Format(StringDecoder.LookupString(-1118858014), item.Unit.StackCount); break;
                        case DamageKind.Lightning: damageLabel = string.Format(StringDecoder.LookupString(-1118857996), item.Unit.StackCount); break;
                    }
                }
                // With a quantity, the label is a prefix, the number, a separator and the damage
                // text. With no quantity, only the damage text is drawn, and only when StackCount
                // is above 0. Labels sit at the item's zoomed and truncated top-left.
                if (item.Unit.Quantity > 0)
                {
                    this.TextBuilder.SetFontSize((int)(10f * this.Zoom));
                    this.TextBuilder.SetScaleX(stepX);
                    this.TextBuilder.SetScaleY(stepY);
                    this.TextBuilder.Position = new Vector3(-1 + ((int)(item.bounds.X * this.Zoom)) * stepX, 1 - ((int)(item.bounds.Y * this.Zoom)) * stepY, 0f);
                    Utl.DrawText(StringDecoder.LookupString(-1118858042) + item.Unit.Quantity.ToString() + StringDecoder.LookupString(-1118832287) + damageLabel, this.TextBuilder, AppContext.GetInstance().GetHost().Textures, false);
                }
                else if (item.Unit.StackCount > 0)
                {
                    this.TextBuilder.SetFontSize((int)(10f * this.Zoom));
                    this.TextBuilder.SetScaleX(stepX);
                    this.TextBuilder.SetScaleY(stepY);
                    this.TextBuilder.Position = new Vector3(-1 + ((int)(item.bounds.X * this.Zoom)) * stepX, 1 - ((int)(item.bounds.Y * this.Zoom)) * stepY, 0f);
                    Utl.DrawText(damageLabel, this.TextBuilder, AppContext.GetInstance().GetHost().Textures, false);
                }
            }
        }

        // This fixed caption at (108, 408) is drawn after all items on every frame, even when the
        // list is empty.
        this.TextBuilder.SetFontSize((int)(10f * this.Zoom));
        this.TextBuilder.SetScaleX(stepX);
        this.TextBuilder.SetScaleY(stepY);
        this.TextBuilder.Position = new Vector3(-1 + ((int)(108f * this.Zoom)) * stepX, 1 - ((int)(408f * this.Zoom)) * stepY, 0f);
        Utl.DrawText(StringDecoder.LookupString(-1118840026), this.TextBuilder, AppContext.GetInstance().GetHost().Textures, false);
    }
    /// <summary>
    /// Switches to ItemPlacement and then to Placement, in that order.
    /// </summary>
    internal void OpenPanels(string name)
    {
        AppContext.MainPanel.SwitchPanel(PanelId.ItemPlacement);
        AppContext.MainPanel.SwitchPanel(PanelId.Placement);
    }
    public void ReturnToMenu()
    {
        AppContext.MainPanel.ShowPanel(PanelId.ItemPlacement);
    }
    /// <summary>
    /// Counts placed items other than the dragged one whose bounds meet area, writing them to found
    /// from index 0. The caller must size found for every hit. Returns 0 when the point lies
    /// outside the map window.
    /// </summary>
    int ActionTarget.FindOverlaps(Point location, CursorState item, Rectangle area, CursorState[] found)
    {
        int count = 0;
        if (ItemPlacementScene.MapWindowBounds.Contains(location))
        {
            for (int j = 0; j < this.PlacedItems.Count; j++)
            {
                if (this.PlacedItems[j] != item && this.PlacedItems[j].bounds.IntersectsWith(area))
                {
                    found[count] = this.PlacedItems[j];
                    count++;
                }
            }
        }
        return count;
    }
    bool ActionTarget.CanPlace(Point location, CursorState item, Rectangle area, int overlapCount)
    {
        // A drop is allowed when area lies wholly inside the play area and meets at most one
        // placed item.
        if (ItemPlacementScene.PlayAreaBounds.Contains(area) && overlapCount <= 1)
            return true;
        return false;
    }
    /// <summary>
    /// Marks each placed item under the point as selected and clears the flag on all others, a side
    /// effect on every entry. Each hit is written to found[0], so it ends up holding the last hit
    /// in list order, while count counts all hits.
    /// </summary>
    int IPieceHighlighter.FindPiecesAt(Point location, CursorState[] found)
    {
        int count = 0;
        for (int j = 0; j < this.PlacedItems.Count; j++)
        {
            if (this.PlacedItems[j].bounds.Contains(location))
            {
                this.PlacedItems[j].isSelected = true;
                found[0] = this.PlacedItems[j];
                count++;
            }
            else
            {
                this.PlacedItems[j].isSelected = false;
            }
        }
        return count;
    }
}
