/*
 * Runs a 300×600 px panel with a three-layer grid board and eight equipment slots, and lets the
 * pointer move pieces between them. The shared `pieces` list holds every piece the panel shows,
 * grid or equipped, and `currentLayer` picks which grid layer is shown and hit-tested. The
 * `ActionTarget` and `IPieceHighlighter` methods answer hit tests and drops. `TryAutoPlace`,
 * `PlaceAt`, `FindFreeSpot` and `MoveTo` turn a point or a search into a 32 px grid cell or a slot
 * equip. Several methods read or write the layer through the panel registered under
 * `PanelId.Placement` rather than through `this`. `OnRender` paints the background, the active
 * tab, empty-slot images and the button, and draws pieces last.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using static Fendavio.Utl;
using OpenTK.Graphics.OpenGL;

public sealed partial class PlacementScreen : DialogScreen, IPieceHighlighter, ActionTarget
{
    /// <summary>
    /// The four Left variants. `TryAutoPlace` tests this mask with a bitwise AND, so any value
    /// holding one of these bits fits the left slot, while `SlotForFlag` only maps a single exact
    /// value.
    /// </summary>
    private const ActorFlags LeftFlags = ActorFlags.LeftA | ActorFlags.LeftB | ActorFlags.LeftC | ActorFlags.LeftD;
    /// <summary>
    /// The union of every flag that `SlotForFlag` maps to a slot. `QuickMove` lets a piece run
    /// `HandleAction` only when its flags share no bit with this mask.
    /// </summary>
    private const ActorFlags SlottedFlags = ActorFlags.Right | LeftFlags | ActorFlags.Middle | ActorFlags.Top
        | ActorFlags.TopRight | ActorFlags.TopLeft | ActorFlags.Paired;

    public Dictionary<int, SortedDictionary<int, CursorState>> piecesByLayer;
    private ButtonControl toggleButton = null;

    /// <summary>
    /// Set by the three tabs, and switched by `PlaceAt` (with apply) and `MoveTo` when a piece
    /// lands on another layer. Grid pieces on other layers are neither drawn nor hit-tested.
    /// </summary>
    public CursorState.PlacementMode currentLayer = CursorState.PlacementMode.Layer1;

    /// <summary>
    /// Drawing, hit tests and overlap checks all walk this list in order. `Attach` uses `List.Add`,
    /// which does not reject duplicates.
    /// </summary>
    public List<CursorState> pieces = new List<CursorState>();

    private Rectangle buttonBounds = new Rectangle(8, 448, 42, 42);
    /// <summary>
    /// The tabs sit side by side along x: 5..51, 52..99 and 100..147. `Rectangle.Contains` excludes
    /// the right edge, so a click at x = 52 selects the second tab, not the first.
    /// </summary>
    private Rectangle firstTabBounds = new Rectangle(5, 255, 47, 14);
    private Rectangle secondTabBounds = new Rectangle(52, 255, 48, 14);
    private Rectangle thirdTabBounds = new Rectangle(100, 255, 48, 14);

    /// <summary>
    /// Points passed to the hit-test and drop methods are checked against this panel-local area. A
    /// point outside it yields no targets and no placement.
    /// </summary>
    private static readonly Rectangle screenArea = new Rectangle(0, 0, 300, 600);
    private static readonly Rectangle buttonHitArea = new Rectangle(9, 449, 42, 42);
    /// <summary>
    /// `SlotAt` and `GetLabelLayout` index this instance by `SlotFlag`. `TryAutoPlace` tests drops
    /// against the static rectangles of `BoardLayout` instead.
    /// </summary>
    public static BoardLayout Layout = new BoardLayout();
    /// <summary>
    /// `SlotAt` tests these eight slots in this order and returns the first whose rectangle holds
    /// the point.
    /// </summary>
    private static readonly SlotFlag[] allSlots = new SlotFlag[]
    {
        SlotFlag.Top, SlotFlag.Middle, SlotFlag.Left, SlotFlag.Right,
        SlotFlag.TopRight, SlotFlag.TopLeft, SlotFlag.BottomLeft, SlotFlag.BottomRight
    };

    public PlacementScreen(PanelId id, Size size, MessageBoxButtons buttons, DockMode dock)
        : base(id, size, buttons, dock)
    {
        // The caption comes from the same lookup that `OnToggleButtonClick` compares against. That
        // match is what makes a click on this button open the placement panel.
        toggleButton = new ButtonControl(StringDecoder.LookupString(-1118859193), string.Empty,
            new RectangleF(8.026756f, 450.75125f, 39.130436f, 39.06511f), this,
            new ButtonControl.ClickHandler(OnToggleButtonClick), null);
        // The last two arguments, 512 and 1024, match the size of the placement atlas used in
        // `OnRender`. The 39×39 region at (40.5, 666.5) is measured in those atlas pixels.
        toggleButton.AddAnimatedRegion(ButtonControl.RegionLayer.Background, ButtonControl.ButtonState.Any,
            TextureAtlas.TextureSlot.PlacementPanel, new RectangleF(40.5f, 666.5f, 39f, 39f), 512, 1024);
        Items.Add(toggleButton);
    }

    public void Attach(CursorState piece)
    {
        pieces.Add(piece);
    }

    public void Detach(CursorState piece)
    {
        // `List.Remove` drops only the first matching entry and does nothing if the piece is
        // absent.
        pieces.Remove(piece);
    }

    private void OnToggleButtonClick(ButtonControl button)
    {
        string action = button.caption;

        // The action runs only when the caption equals the looked-up string, so other captions are
        // ignored.
        if (action == StringDecoder.LookupString(-1118859193))
        {
            AppContext.MainPanel.ShowPanel(PanelId.Placement);
        }
    }

    public override bool IsEnabled()
    {
        return base.IsEnabled();
    }

    public override void SetEnabled(bool value)
    {
        // Clears every piece's selected mark before the base state changes, so no highlight
        // carries over when the panel is enabled or disabled.
        foreach (CursorState piece in pieces)
        {
            if (piece.isSelected)
            {
                piece.isSelected = false;
            }
        }

        base.SetEnabled(value);
    }

    MouseSelectionHandler.LabelLayout IPieceHighlighter.GetLabelLayout(CursorState piece, float scaleX, float scaleY)
    {
        // Takes the horizontal centre of the piece's bounds (integer division), shifts it by
        // `ViewBounds.X`, and scales it into -1..1 space. Example: with X 9, Right 73,
        // `ViewBounds.X` 0, `Zoom` 1 and `scaleX` 0.01, the centre is 41 and x = -1 + 0.41 =
        // -0.59.
        float x = -1f + (ViewBounds.X + (piece.bounds.Right + piece.bounds.X) / 2) * Zoom * scaleX;
        float y;
        DropResult anchor;

        // An equipped piece is labelled under its equipment slot rectangle rather than
        // under its own bounds.
        if (piece.isEquipped)
        {
            // The label goes 4 px below the bottom edge of the `Layout` rectangle for the piece's
            // slot.
            int bottom = Layout[SlotForFlag(piece.Unit.Source.Flags)].Bottom;

            // The `int` cast truncates the zoomed pixel offset before it is scaled, so y falls on
            // a whole pixel row. x is not truncated.
            y = 1f - (int)((bottom + 4) * Zoom) * scaleY;
            anchor = DropResult.Slot;
        }
        else
        {
            // Grid pieces are anchored 8 px below their own top edge. The Grid or Slot anchor
            // tells the caller which case applied.
            y = 1f - (int)((piece.bounds.Y + 8) * Zoom) * scaleY;
            anchor = DropResult.Grid;
        }

        return new MouseSelectionHandler.LabelLayout(x, y, anchor);
    }

    Rectangle ActionTarget.GetGridBounds()
    {
        return BoardLayout.BoardArea;
    }

    int ActionTarget.FindOverlaps(Point point, CursorState dragged, Rectangle area, CursorState[] targets)
    {
        int count = 0;

        // A point outside the panel area returns 0 targets.
        if (screenArea.Contains(point))
        {
            SlotFlag slot = SlotAt(point);

            // An occupied slot under the point takes priority. It gives exactly one target, the
            // piece in that slot, and the grid is not searched.
            if (slot != SlotFlag.None
             && AppContext.GetInstance().GetSession().Slots.Get(slot) != null)
            {
                count = 1;
                targets[0] = AppContext.GetInstance().GetSession().Slots.Get(slot);
            }
            else
            {
                // Otherwise collects every piece on the registered panel's current layer that
                // intersects `area`, except the dragged piece. The `targets` array must have room
                // for all of them.
                for (int i = 0; i < pieces.Count; i++)
                    if (pieces[i] != dragged
                        && pieces[i].kind == ((PlacementScreen)(AppContext.Panels[PanelId.Placement])).currentLayer
                        && pieces[i].bounds.IntersectsWith(area))
                    {
                        targets[count] = pieces[i];
                        count++;
                    }
            }
        }

        return count;
    }

    bool ActionTarget.CanPlace(Point point, CursorState piece, Rectangle area, int targetCount)
    {
        // The checks run in order, and the first one that passes accepts the drop.
        if (!screenArea.Contains(point))
            return false;

        SlotFlag slotAtPoint = SlotAt(point);
        SlotFlag pieceSlot = SlotForFlag(piece.Unit.Source.Flags);

        // `pieceSlot` can hold several bits. Example: a Paired piece maps to
        // BottomLeft|BottomRight, so a point over either bottom slot gives a non-zero AND and the
        // drop is accepted.
        if (pieceSlot != SlotFlag.None
            && (slotAtPoint & pieceSlot) > 0) //match
            return true;

        // A piece flagged Special by `HitResolver` is accepted over the top, middle, left or right
        // slot, whatever its own slot is.
        if ((HitResolver.FlagFromCode(piece.Unit.Source.Id) & HitResolver.PieceFlagMask.Special) != 0)
        {
            if ((slotAtPoint & (SlotFlag.Top | SlotFlag.Middle | SlotFlag.Left | SlotFlag.Right)) > 0)
                return true;
        }
        else if (CombatRules.ToFlag(piece.Unit.Source.Id) != 0 && (slotAtPoint & SlotFlag.Left) > 0)
            return true;

        // A grid drop needs the whole area inside the board and at most one overlapping piece. One
        // occupant can be swapped out; two block the drop.
        if (BoardLayout.BoardArea.Contains(area) && targetCount <= 1)
            return true;

        return false;
    }

    int IPieceHighlighter.FindPiecesAt(Point point, CursorState[] selection)
    {
        int count = 0;

        for (int i = 0; i < pieces.Count; i++)
        {
            // A piece is eligible when it is equipped or lies on the current layer. When several
            // match, `selection[0]` ends up with the last one in list order.
            if (pieces[i].bounds.Contains(point) && (pieces[i].isEquipped || pieces[i].kind == ((PlacementScreen)AppContext.Panels[PanelId.Placement]).currentLayer))
            {
                pieces[i].isSelected = true;
                selection[0] = pieces[i];
                count++;
            }
            else
            {
                // Every piece not under the point is unmarked, so after each call the selected
                // marks reflect only this point.
                pieces[i].isSelected = false;
            }
        }

        return count;
    }

    bool ActionTarget.ReleasePiece(CursorState piece)
    {
        // Releasing an equipped piece unequips it. The method returns true in every case.
        if (piece.isEquipped)
        {
            AppContext.GetInstance().GetSession().TryUnequip(piece);
        }
        return true;
    }

    /// <summary>
    /// A successful drop attaches the piece only when the handler's source panel is not this panel's Id.
    /// </summary>
    bool ActionTarget.TryPlace(Point point, CursorState piece)
    {
        // `TryAutoPlace` does the actual placement or equip. `Attach` does not check for
        // duplicates, and the source-panel test keeps a move that began on this panel from adding
        // another entry.
        if (TryAutoPlace(piece, point))
        {
            if (AppContext.MainPanel.Mouse.sourcePanel != Id)
            {
                Attach(piece);
            }
            return true;
        }
        return false;
    }

    bool ActionTarget.TrySwap(Point point, Point cursor, CursorState target, CursorState source)
    {
        MouseSelectionHandler handler = AppContext.MainPanel.Mouse;
        // A target flagged Special is never swapped. If the hit resolves as Accepted, the confirm
        // dialog starts the action with source and target. Either way false is returned.
        if ((HitResolver.FlagFromCode(target.Unit.Source.Id) & HitResolver.PieceFlagMask.Special) != 0)
        {
            if (HitResolver.ResolveHit(source.Unit, target.Unit) == HitResolver.PieceFlagResult.Accepted)
                ((ConfirmDialog)AppContext.Panels[PanelId.Confirm]).StartAction(source, target);
            return false;
        }
        else if (CombatRules.ToFlag(target.Unit.Source.Id) != 0)
        {
            // The same applies to targets with a non-zero `CombatRules` flag, using the
            // `CombatRules` hit result.
            if (CombatRules.ResolveHit(source.Unit, target.Unit) == CombatRules.ActionResult.Accepted)
                ((ConfirmDialog)AppContext.Panels[PanelId.Confirm]).StartAction(source, target);
            return false;
        }
        // Read before `CompleteMove` runs, so the check below uses the source panel as it was
        // before the move.
        PanelId sourcePanel = AppContext.MainPanel.Mouse.sourcePanel;

        handler.CompleteMove(cursor, source, target);

        // After the move, the displaced target is auto-placed at the point and attached only if it
        // came from another panel. True is returned even when that placement fails.
        if (TryAutoPlace(target, point) && sourcePanel != Id)
        {
            Attach(target);
        }

        return true;
    }

    void ActionTarget.RemovePiece(CursorState piece)
    {
        Discard(piece);
    }

    public static SlotFlag SlotAt(Point point)
    {
        // Returns `SlotFlag.None` when no slot rectangle holds the point.
        foreach (SlotFlag slot in allSlots)
            if (Layout[slot].Contains(point))
                return slot;

        return SlotFlag.None;
    }

    public override void HandleMouseDown(MouseButtons button, Point point)
    {
        // The base handler always runs first. Tab switching then reacts only to the left button
        // and only while the panel is enabled.
        base.HandleMouseDown(button, point);

        if (button == MouseButtons.Left)
        {
            if (!IsEnabled())
                return;

            if (firstTabBounds.Contains(point))
            {
                currentLayer = CursorState.PlacementMode.Layer1; return;
            }
            else if (secondTabBounds.Contains(point))
            {
                currentLayer = CursorState.PlacementMode.Layer2; return;
            }
            else if (thirdTabBounds.Contains(point))
            {
                currentLayer = CursorState.PlacementMode.Layer3; return;
            }
        }
    }

    /// <summary>
    /// This is a one-click move. An equipped piece goes to the first free grid cell. A grid piece
    /// goes into its equipment slot, or is discarded when it has no slot and HandleAction used it up.
    /// </summary>
    public void QuickMove(Point point)
    {
        // Clicks outside the panel area, or made while the mouse handler is selecting, do nothing.
        if (!screenArea.Contains(point))
            return;

        MouseSelectionHandler handler = AppContext.MainPanel.Mouse;

        if (handler.IsSelecting())
            return;

        // Acts only on the first candidate, and only when it is not null.
        CursorState piece = handler.candidates[0];

        if (piece != null)
        {
            if (piece.isEquipped)
            {
                Point spot;
                CursorState.PlacementMode mode;
                // Searches all three layers, starting with the current one. The piece is
                // unequipped only when a spot is found, so with a full board it stays equipped and
                // `FindFreeSpot` posts its chat message.
                if (FindFreeSpot(piece, null, out spot, out mode))
                {
                    AppContext.GetInstance().GetSession().TryUnequip(piece);
                    // apply is true, so the visible layer switches to wherever the piece landed.
                    PlaceAt(piece, spot.X, spot.Y, mode, true, null);
                    AudioManager.PlayEffect((int)AudioManager.SoundId.MenuSelect, AppContext.GetInstance().GetHost());
                    return;
                }
            }
            else
            {
                bool equipped = false;

                // Paired pieces go to BottomLeft when `GetRightRing` is empty, otherwise to
                // BottomRight when `GetLeftRing` is empty. With both filled, the piece is equipped
                // to BottomRight and then `SwapSlots` runs.
                if (piece.Unit.Source.Flags == ActorFlags.Paired)
                {
                    if (AppContext.GetInstance().GetSession().Slots.GetRightRing() == null)
                    {
                        equipped = AppContext.GetInstance().GetSession().TryEquip(piece, SlotFlag.BottomLeft);
                    }
                    else if (AppContext.GetInstance().GetSession().Slots.GetLeftRing() == null)
                    {
                        equipped = AppContext.GetInstance().GetSession().TryEquip(piece, SlotFlag.BottomRight);
                    }
                    else
                    {
                        // On this path `equipped` stays false, so no sound plays. Paired is in
                        // `SlottedFlags`, so the piece is not discarded either.
                        AppContext.GetInstance().GetSession().TryEquip(piece, SlotFlag.BottomRight);
                        AppContext.GetInstance().GetSession().SwapSlots();
                    }
                }
                else
                {
                    // `SlotForFlag` matches exact values only, so a combination of flags maps to
                    // `SlotFlag.None`.
                    equipped = AppContext.GetInstance().GetSession().TryEquip(piece, SlotForFlag(piece.Unit.Source.Flags));
                }

                if (equipped)
                {
                    AudioManager.PlayEffect((int)AudioManager.SoundId.MenuSelect, AppContext.GetInstance().GetHost());
                    return;
                }
                else if ((piece.Unit.Source.Flags & SlottedFlags) == 0 && piece.Unit.HandleAction())
                {
                    Discard(piece);
                }
            }
        }
    }

    public static SlotFlag SlotForFlag(ActorFlags flag)
    {
        // Each case compares one exact flag value. Paired returns both bottom slots combined, so
        // bitwise tests elsewhere match either one.
        switch (flag)
        {
            case ActorFlags.Right: return SlotFlag.Right;
            case ActorFlags.LeftA: case ActorFlags.LeftB: case ActorFlags.LeftC: case ActorFlags.LeftD: return SlotFlag.Left;
            case ActorFlags.Middle: return SlotFlag.Middle;
            case ActorFlags.Top: return SlotFlag.Top;
            case ActorFlags.TopRight: return SlotFlag.TopRight;
            case ActorFlags.TopLeft: return SlotFlag.TopLeft;
            case ActorFlags.Paired: return SlotFlag.BottomLeft | SlotFlag.BottomRight;
            default: { return SlotFlag.None; }
        }
    }

    public bool PlaceAt(CursorState piece, int column, int row, CursorState.PlacementMode mode, bool apply, CursorState ignored)
    {
        // Turns a grid cell into pixels. Example: column 2, row 1 gives (9 + 64, 275 + 32) = (73,
        // 307).
        Rectangle target = new Rectangle(BoardLayout.BoardArea.X + column * 32, BoardLayout.BoardArea.Y + row * 32, piece.bounds.Width, piece.bounds.Height);

        // The whole piece must fit on the board, whose right edge is 297. A 64 px-wide piece fits
        // at column 7 (233 + 64 = 297) but not at column 8 (265 + 64 = 329).
        if (!BoardLayout.BoardArea.Contains(target))
            return false;

        // The overlap test skips the piece itself, the unit held by the mouse, `ignored`, and
        // pieces on other layers.
        foreach (CursorState other in pieces)
        {
            if (other != piece && other != AppContext.MainPanel.Mouse.GetSelectedUnit() && other != ignored
                && other.kind == mode && other.bounds.IntersectsWith(target))
                return false;
        }

        // Pixel bounds, grid position and layer are all updated together, so they stay in step.
        piece.bounds.X = BoardLayout.BoardArea.X + column * 32;
        piece.bounds.Y = BoardLayout.BoardArea.Y + row * 32;
        piece.position.X = column;
        piece.position.Y = row;
        piece.kind = mode;

        // Compares against this instance's layer but writes the layer of the panel registered
        // under `PanelId.Placement`.
        if (apply && mode != currentLayer)
        {
            ((PlacementScreen)(AppContext.Panels[PanelId.Placement])).currentLayer = mode;
        }
        return true;
    }

    public void Discard(CursorState piece)
    {
        // The piece leaves the list first and is then unequipped if needed.
        Detach(piece);

        if (piece.isEquipped)
            AppContext.GetInstance().GetSession().TryUnequip(piece);
    }

    public void Reset()
    { }

    public void Unlink(CursorState piece)
    {
        // Unlike `Discard`, this only leaves the list and does not change the equip state.
        Detach(piece);
    }

    public bool TryAutoPlace(CursorState piece, Point point)
    {
        // Off the panel, the host's cursor position is tested, not `point`, against every enabled
        // panel.
        if (!screenArea.Contains(point))
        {
            bool overOtherPanel = false;
            foreach (KeyValuePair<PanelId, DialogScreen> entry in AppContext.Panels)
                if (entry.Value.IsEnabled() && entry.Value.ContainsPoint(AppContext.GetInstance().GetHost().CursorPosition))
                {
                    overOtherPanel = true;
                    break;
                }

            // When the cursor is over no enabled panel, an equipped piece is unequipped and the
            // drop is accepted without any grid placement. When it is over a panel, false is
            // returned.
            if (!overOtherPanel)
            {
                if (piece.isEquipped)
                    AppContext.GetInstance().GetSession().TryUnequip(piece);
                return true;
            }
            return false;
        }

        if (BoardLayout.BoardArea.Contains(point))
        {
            // Adding 16, half a cell, rounds the piece's left and top edges to the nearest cell.
            // Example: a 64 px-wide piece at x = 100 gives (100 − 32 + 16 − 9) / 32 = 75 / 32 = 2.
            Point cell = new Point((point.X - piece.bounds.Width / 2 + 16 - BoardLayout.BoardArea.X) / 32, (point.Y - piece.bounds.Height / 2 + 16 - BoardLayout.BoardArea.Y) / 32);

            // Places the piece on the current layer with apply false, so the visible layer does
            // not change.
            return PlaceAt(piece, cell.X, cell.Y, ((PlacementScreen)(AppContext.Panels[PanelId.Placement])).currentLayer, false, null);
        }
        else if (BoardLayout.MiddleSlot.Contains(point) && piece.Unit.Source.Flags == ActorFlags.Middle)
        {
            return AppContext.GetInstance().GetSession().TryEquip(piece, SlotFlag.Middle);
        }
        else if (BoardLayout.TopSlot.Contains(point) && piece.Unit.Source.Flags == ActorFlags.Top)
        {
            return AppContext.GetInstance().GetSession().TryEquip(piece, SlotFlag.Top);
        }
        else if (BoardLayout.LeftSlot.Contains(point) && (piece.Unit.Source.Flags & LeftFlags) != 0)
        {
            return AppContext.GetInstance().GetSession().TryEquip(piece, SlotFlag.Left);
        }
        else if (BoardLayout.RightSlot.Contains(point) && piece.Unit.Source.Flags == ActorFlags.Right)
        {
            return AppContext.GetInstance().GetSession().TryEquip(piece, SlotFlag.Right);
        }
        else if (BoardLayout.TopRightSlot.Contains(point) && piece.Unit.Source.Flags == ActorFlags.TopRight)
        {
            return AppContext.GetInstance().GetSession().TryEquip(piece, SlotFlag.TopRight);
        }
        else if (BoardLayout.TopLeftSlot.Contains(point) && piece.Unit.Source.Flags == ActorFlags.TopLeft)
        {
            return AppContext.GetInstance().GetSession().TryEquip(piece, SlotFlag.TopLeft);
        }
        else if (BoardLayout.BottomLeftSlot.Contains(point) && piece.Unit.Source.Flags == ActorFlags.Paired)
        {
            return AppContext.GetInstance().GetSession().TryEquip(piece, SlotFlag.BottomLeft);
        }
        // Paired pieces may also take the bottom-right slot. A point inside the panel that matches
        // no region returns false.
        return BoardLayout.BottomRightSlot.Contains(point) && piece.Unit.Source.Flags == ActorFlags.Paired
            && AppContext.GetInstance().GetSession().TryEquip(piece, SlotFlag.BottomRight);
    }

    public bool CanPlaceAt(CursorState piece, CursorState ignored, Point cell)
    {
        // Runs the same fit and overlap test as `PlaceAt`, but only against the current layer and
        // without excluding the mouse-held unit. Nothing is modified.
        Rectangle target = new Rectangle(BoardLayout.BoardArea.X + cell.X * 32, BoardLayout.BoardArea.Y + cell.Y * 32, piece.bounds.Width, piece.bounds.Height);

        if (!BoardLayout.BoardArea.Contains(target))
            return false;

        foreach (CursorState other in pieces)
            if (other != piece && other != ignored
                && other.kind == currentLayer
                && other.bounds.IntersectsWith(target))
                return false;

        return true;
    }

    public bool FindFreeSpot(CursorState piece, CursorState ignored, out Point cell, out CursorState.PlacementMode foundMode)
    {
        int column = 0, row = 0;

        // The out parameters must be assigned on every path. On failure the caller gets cell (0,0)
        // and Layer1.
        cell = new Point();
        foundMode = CursorState.PlacementMode.Layer1;

        CursorState.PlacementMode[] searchOrder;
        // The current layer is searched first, then the remaining two in ascending order.
        switch (currentLayer)
        {
            case CursorState.PlacementMode.Layer1:
                searchOrder = new CursorState.PlacementMode[] { CursorState.PlacementMode.Layer1, CursorState.PlacementMode.Layer2, CursorState.PlacementMode.Layer3 }; break;
            case CursorState.PlacementMode.Layer2:
                searchOrder = new CursorState.PlacementMode[] { CursorState.PlacementMode.Layer2, CursorState.PlacementMode.Layer1, CursorState.PlacementMode.Layer3 }; break;
            case CursorState.PlacementMode.Layer3:
                searchOrder = new CursorState.PlacementMode[] { CursorState.PlacementMode.Layer3, CursorState.PlacementMode.Layer1, CursorState.PlacementMode.Layer2 }; break;
            default:
                searchOrder = new CursorState.PlacementMode[] { CursorState.PlacementMode.Layer1, CursorState.PlacementMode.Layer2, CursorState.PlacementMode.Layer3 }; break;
        }

        for (int modeIndex = 0; modeIndex <= 2; modeIndex++)
        {
            // 45 cells cover 9 columns × 5 rows, matching the 288×160 board at 32 px. The scan
            // goes column by column: cellIndex 7 gives column 1, row 2.
            for (int cellIndex = 0; cellIndex < 45; cellIndex++)
            {
                column = cellIndex / 5;
                row = cellIndex % 5;

                Rectangle candidate = new Rectangle(BoardLayout.BoardArea.X + column * 32, BoardLayout.BoardArea.Y + row * 32, piece.bounds.Width, piece.bounds.Height);
                bool occupied;
                // Cells where the piece would stick out of the board are skipped.
                if (BoardLayout.BoardArea.Contains(candidate))
                {
                    occupied = false;

                    // A cell is taken if any piece on the searched layer, other than `ignored`,
                    // intersects the candidate.
                    foreach (CursorState other in pieces)
                    {
                        if (other.kind == searchOrder[modeIndex])
                            if (ignored == null || other != ignored)
                                if (other.bounds.IntersectsWith(candidate))
                                {
                                    occupied = true; break;
                                }
                    }

                    if (!occupied)
                    {
                        cell.X = column;
                        cell.Y = row;
                        foundMode = searchOrder[modeIndex];
                        return true;
                    }
                }
            }
        }

        // When no layer has room, a chat message naming the piece is added to the host overlays
        // and false is returned.
        ChatMessage message = new ChatMessage(StringDecoder.LookupString(-1118858419) + piece.Unit.Source.GetName()
                + StringDecoder.LookupString(-1118858436), DateTime.Now);
        message.Sender = StringDecoder.LookupString(-1118846054);
        AppContext.GetInstance().GetHost().Overlays.Add(message);
        return false;
    }

    public bool MoveTo(CursorState piece, CursorState ignored, bool attach)
    {
        Point cell;

        CursorState.PlacementMode foundMode = CursorState.PlacementMode.Layer1;
        bool found = FindFreeSpot(piece, ignored, out cell, out foundMode);
        if (found)
        {
            // Updates bounds, position and layer the same way `PlaceAt` does.
            piece.bounds.X = BoardLayout.BoardArea.X + cell.X * 32;
            piece.bounds.Y = BoardLayout.BoardArea.Y + cell.Y * 32;
            piece.position.X = cell.X;
            piece.position.Y = cell.Y;
            piece.kind = foundMode;

            // The visible layer always follows the found layer; there is no apply flag here.
            if (foundMode != currentLayer)
            {
                ((PlacementScreen)(AppContext.Panels[PanelId.Placement])).currentLayer = foundMode;
            }

            // Attaching is left to the caller because it may already have added the piece.
            if (attach)
                Attach(piece);
            return true;
        }
        return false;
    }

    public void AttachIfNotNull(CursorState piece)
    {
        if (piece != null)
            Attach(piece);
    }

    public override void OnRender(ViewerState state, float delta)
    {
        // Sets the viewport to the panel's content bounds so that -1..1 spans the panel. The
        // vertices below convert pixels as -1 + px·`NormalizeX` and 1 − py·`NormalizeY`, so y
        // grows downward.
        GL.Viewport(ContentBounds);

        // The texture coordinates are inset half a pixel into the 512×1024 atlas: 0.5/512 =
        // 0.0009765625 and 299.5/512 = 0.58496094. This gives a 299×599 region filling the 300×600
        // panel.
        RenderState.BindTexture(TextureAtlas.TextureSlot.PlacementPanel);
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

        // Highlights the active tab. The Layer1 quad spans x 5..51 and y 255..272, which lines up
        // with `firstTabBounds`.
        switch (currentLayer)
        {
            case CursorState.PlacementMode.Layer1:
                GL.Begin(PrimitiveType.Quads);
                GL.TexCoord2(0.0009765625f, 0.8354492f);
                GL.Vertex2(-1 + 5.016722f * NormalizeX, 1 - 272.4541f * NormalizeY);
                GL.TexCoord2(0.09082031f, 0.8354492f);
                GL.Vertex2(-1 + 51.17057f * NormalizeX, 1 - 272.4541f * NormalizeY);
                GL.TexCoord2(0.09082031f, 0.81884766f);
                GL.Vertex2(-1 + 51.17057f * NormalizeX, 1 - 255.4257f * NormalizeY);
                GL.TexCoord2(0.0009765625f, 0.81884766f);
                GL.Vertex2(-1 + 5.016722f * NormalizeX, 1 - 255.4257f * NormalizeY);
                GL.End();
                break;
            case CursorState.PlacementMode.Layer2:
                GL.Begin(PrimitiveType.Quads);
                GL.TexCoord2(0.09277344f, 0.8354492f);
                GL.Vertex2(-1 + 52.173912f * NormalizeX, 1 - 272.4541f * NormalizeY);
                GL.TexCoord2(0.18457031f, 0.8354492f);
                GL.Vertex2(-1 + 99.3311f * NormalizeX, 1 - 272.4541f * NormalizeY);
                GL.TexCoord2(0.18457031f, 0.81884766f);
                GL.Vertex2(-1 + 99.3311f * NormalizeX, 1 - 255.4257f * NormalizeY);
                GL.TexCoord2(0.09277344f, 0.81884766f);
                GL.Vertex2(-1 + 52.173912f * NormalizeX, 1 - 255.4257f * NormalizeY);
                GL.End();
                break;
            case CursorState.PlacementMode.Layer3:
                GL.Begin(PrimitiveType.Quads);
                GL.TexCoord2(0.18652344f, 0.8354492f);
                GL.Vertex2(-1 + 100.33445f * NormalizeX, 1 - 272.4541f * NormalizeY);
                GL.TexCoord2(0.2783203f, 0.8354492f);
                GL.Vertex2(-1 + 147.49164f * NormalizeX, 1 - 272.4541f * NormalizeY);
                GL.TexCoord2(0.2783203f, 0.81884766f);
                GL.Vertex2(-1 + 147.49164f * NormalizeX, 1 - 255.4257f * NormalizeY);
                GL.TexCoord2(0.18652344f, 0.81884766f);
                GL.Vertex2(-1 + 100.33445f * NormalizeX, 1 - 255.4257f * NormalizeY);
                GL.End();
                break;
        }

        // Each placeholder is drawn only while its slot is empty. By their coordinates, these four
        // quads sit over `TopSlot`, `MiddleSlot`, `LeftSlot` and `RightSlot`, in that order.
        if (AppContext.GetInstance().GetSession().Slots.GetSecondaryItem() == null)
        {
            GL.Begin(PrimitiveType.Quads);
            GL.TexCoord2(0.29003906f, 0.80908203f);
            GL.Vertex2(-1 + 119.397995f * NormalizeX, 1 - 104.17362f * NormalizeY);
            GL.TexCoord2(0.4111328f, 0.80908203f);
            GL.Vertex2(-1 + 181.60535f * NormalizeX, 1 - 104.17362f * NormalizeY);
            GL.TexCoord2(0.4111328f, 0.7495117f);
            GL.Vertex2(-1 + 181.60535f * NormalizeX, 1 - 43.071785f * NormalizeY);
            GL.TexCoord2(0.29003906f, 0.7495117f);
            GL.Vertex2(-1 + 119.397995f * NormalizeX, 1 - 43.071785f * NormalizeY);
            GL.End();
        }
        if (AppContext.GetInstance().GetSession().Slots.GetPrimaryItem() == null)
        {
            GL.Begin(PrimitiveType.Quads);
            GL.TexCoord2(0.040039062f, 0.81396484f);
            GL.Vertex2(-1 + 118.394646f * NormalizeX, 1 - 235.39232f * NormalizeY);
            GL.TexCoord2(0.16308594f, 0.81396484f);
            GL.Vertex2(-1 + 181.60535f * NormalizeX, 1 - 235.39232f * NormalizeY);
            GL.TexCoord2(0.16308594f, 0.6899414f);
            GL.Vertex2(-1 + 181.60535f * NormalizeX, 1 - 108.1803f * NormalizeY);
            GL.TexCoord2(0.040039062f, 0.6899414f);
            GL.Vertex2(-1 + 118.394646f * NormalizeX, 1 - 108.1803f * NormalizeY);
            GL.End();
        }
        if (AppContext.GetInstance().GetSession().Slots.GetMainHand() == null)
        {
            GL.Begin(PrimitiveType.Quads);
            GL.TexCoord2(0.3798828125, 0.74169921875); GL.Vertex2(-1 + 13.043478f * NormalizeX, 1 - 202.33723f * NormalizeY);
            GL.TexCoord2(0.49902344f, 0.7416992f);
            GL.Vertex2(-1 + 74.24749f * NormalizeX, 1 - 202.33723f * NormalizeY);
            GL.TexCoord2(0.49902344f, 0.5864258f);
            GL.Vertex2(-1 + 74.24749f * NormalizeX, 1 - 43.071785f * NormalizeY);
            GL.TexCoord2(0.3798828125, 0.58642578125); GL.Vertex2(-1 + 13.043478f * NormalizeX, 1 - 43.071785f * NormalizeY);
            GL.End();
        }
        if (AppContext.GetInstance().GetSession().Slots.GetOffHand() == null)
        {
            GL.Begin(PrimitiveType.Quads);
            GL.TexCoord2(0.1650390625, 0.80615234375); GL.Vertex2(-1 + 225.7525f * NormalizeX, 1 - 202.33723f * NormalizeY);
            GL.TexCoord2(0.2861328f, 0.80615234f);
            GL.Vertex2(-1 + 287.95987f * NormalizeX, 1 - 202.33723f * NormalizeY);
            GL.TexCoord2(0.2861328f, 0.6508789f);
            GL.Vertex2(-1 + 287.95987f * NormalizeX, 1 - 43.071785f * NormalizeY);
            GL.TexCoord2(0.1650390625, 0.65087890625); GL.Vertex2(-1 + 225.7525f * NormalizeX, 1 - 43.071785f * NormalizeY);
            GL.End();
        }

        // The button and pieces are drawn after the background and placeholders so they appear on
        // top.
        toggleButton.Draw(NormalizeX, NormalizeY, 1);

        DrawPieces(state);
    }

    private void DrawPieces(ViewerState state)
    {
        // Skips the unit held by the mouse, invisible pieces, and grid pieces on other layers.
        // Equipped pieces are always drawn.
        foreach (CursorState piece in pieces)
            if (AppContext.MainPanel.Mouse.GetSelectedUnit() != piece && piece.isVisible)
                if (piece.isEquipped || piece.kind == currentLayer)
                {
                    double u = 0, v = 0;

                    // 0.00390625 is 1/256, so a 32 px icon cell spans 0.125 of the atlas and a row
                    // holds 8 icons. Example: Rows 10 gives u = 2*0.125 = 0.25 and v = 1*0.125 =
                    // 0.125.
                    u = piece.Unit.Source.Sprite.Rows % 8 * 32 * 0.00390625f;
                    v = piece.Unit.Source.Sprite.Rows / 8 * 32 * 0.00390625f;

                    // Binds the texture selected by `Sprite.Columns`; the u, v values above index
                    // within it.
                    RenderState.BindTexture(piece.Unit.Source.Sprite.Columns, false, true, false);

                    ConfirmDialog dialog = AppContext.Panels[PanelId.Confirm] as ConfirmDialog;

                    // The confirm dialog's source piece is faded: with a time scale of 1, alpha is
                    // 1 − 0.5 = 0.5. Modulate mode makes the vertex colour affect the texture.
                    if (AppContext.Panels[PanelId.Confirm].IsEnabled() && piece == dialog.SourceUnit)
                    {
                        GL.Color4(1f, 1f, 1f, 1f - state.GetTimeScale() * 0.5f);
                        GL.TexEnv(TextureEnvTarget.TextureEnv, TextureEnvParameter.TextureEnvMode, (float)TextureEnvMode.Modulate);
                    }
                    GL.Begin(PrimitiveType.Quads);
                    GL.TexCoord2(u, v);
                    GL.Vertex2(-1 + piece.bounds.X * NormalizeX, 1 - piece.bounds.Bottom * NormalizeY);

                    // The quad's texture width is the cell count times 32/256. Example:
                    // `CellSize.Width` 2 gives 0.25.
                    GL.TexCoord2(u + piece.Unit.Source.Sprite.CellSize.Width * 32 * 0.00390625f, v);
                    GL.Vertex2(-1 + piece.bounds.Right * NormalizeX, 1 - piece.bounds.Bottom * NormalizeY);

                    GL.TexCoord2(u + piece.Unit.Source.Sprite.CellSize.Width * 32 * 0.00390625f, v + piece.Unit.Source.Sprite.CellSize.Height * 32 * 0.00390625f);
                    GL.Vertex2(-1 + piece.bounds.Right * NormalizeX, 1 - piece.bounds.Y * NormalizeY);

                    GL.TexCoord2(u, v + piece.Unit.Source.Sprite.CellSize.Height * 32 * 0.00390625f);
                    GL.Vertex2(-1 + piece.bounds.X * NormalizeX, 1 - piece.bounds.Y * NormalizeY);

                    GL.End();

                    if (AppContext.Panels[PanelId.Confirm].IsEnabled() && piece == dialog.SourceUnit)
                    {
                        // Restores Replace mode so later textured draws ignore the fade colour.
                        GL.TexEnv(TextureEnvTarget.TextureEnv, TextureEnvParameter.TextureEnvMode, (float)TextureEnvMode.Replace);
                    }
                }
    }

    public sealed partial class BoardLayout
    {
        /// <summary>
        /// Panel-pixel rectangles. The board is 288×160, which is 9×5 cells of 32 px.
        /// `TryAutoPlace` tests drops against the slot rectangles here.
        /// </summary>
        public static readonly Rectangle BoardArea = new Rectangle(9, 275, 288, 160);

        public static readonly Rectangle TopSlot = new Rectangle(118, 41, 64, 64);
        public static readonly Rectangle MiddleSlot = new Rectangle(118, 108, 64, 128);
        public static readonly Rectangle LeftSlot = new Rectangle(11, 43, 64, 160);
        public static readonly Rectangle RightSlot = new Rectangle(224, 43, 64, 160);
        public static readonly Rectangle TopRightSlot = new Rectangle(187, 52, 32, 32);
        public static readonly Rectangle TopLeftSlot = new Rectangle(81, 81, 32, 32);
        public static readonly Rectangle BottomLeftSlot = new Rectangle(28, 211, 32, 32);
        public static readonly Rectangle BottomRightSlot = new Rectangle(243, 211, 32, 32);
    }
}
