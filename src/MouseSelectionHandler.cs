/*
 * Routes mouse input over the registered panels to pick up, drag, drop and swap pieces, and draws
 * the held piece with a placement preview and a hover label. HandleMouseMove finds the panel under
 * the cursor, moves the drag rectangle, snaps a placement rectangle to a 32-pixel grid and fills
 * the shared candidates buffer. HandleMouseDown then acts on that buffer and on IsPlacementValid,
 * so a move must come before a click for the click to see current data. The held piece and
 * sourcePanel, the panel the piece lives in, persist until a successful place, a click outside
 * every panel, a cancel or a confirm clears them. DrawSelection renders from the same state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Fendavio;
using OpenTK;
using OpenTK.Graphics.OpenGL;

public sealed class MouseSelectionHandler
{
    /// <summary>
    /// Panel last found under the cursor by FindTargetAt; it becomes null when the cursor is over
    /// no panel.
    /// </summary>
    IPieceHighlighter hoveredTarget;
    /// <summary>
    /// The hovered panel when it is an ActionTarget, otherwise null; snapping, placing and the
    /// preview all need it.
    /// </summary>
    ActionTarget actionTarget;
    /// <summary>
    /// Computed by CanPlace on each move while a piece is held; a click while it is false does
    /// nothing.
    /// </summary>
    public bool IsPlacementValid;
    bool selecting;
    CursorState selectedUnit;
    /// <summary>
    /// Id of the panel that currently holds the selected piece. The piece is removed from this
    /// panel when it leaves for another panel or when the selection is confirmed.
    /// </summary>
    public PanelId sourcePanel;
    LabelLayout labelLayout;
    /// <summary>
    /// Drag rectangle of the held piece. It is centred on the cursor at pickup and then moved by
    /// mouse deltas divided by the map scale.
    /// </summary>
    RectangleF dragBounds;
    /// <summary>
    /// Grid-aligned footprint in pixels: its size is the sprite's cell size times 32 and its
    /// position is the snapped cell.
    /// </summary>
    Rectangle placementRect;
    public int candidateCount;
    /// <summary>
    /// Panels are searched in registration order, so where enabled panels overlap the first one
    /// registered wins.
    /// </summary>
    List<IPieceHighlighter> targets = new List<IPieceHighlighter>();
    /// <summary>
    /// Holds up to 10 pieces found under the cursor; candidateCount says how many slots are filled,
    /// and most actions go ahead only when it is exactly 1.
    /// </summary>
    public CursorState[] candidates = new CursorState[10];

    public MouseSelectionHandler()
    {
    }

    public void RegisterTarget(IPieceHighlighter target)
    {
        targets.Add(target);
    }

    public bool FindTargetAt(Point point, out IPieceHighlighter found)
    {
        // Flips Y against the map height before hit-testing; Point is a value type, so the
        // caller's copy keeps its Y.
        point.Y = AppContext.Map.Bounds.Height - point.Y;
        foreach (IPieceHighlighter target in targets)
        {
            // Every registered target is used as a ViewportScreen here, so each must be one.
            ViewportScreen screen = target as ViewportScreen;
            if (screen.IsEnabled() && screen.ContainsPoint(point))
            {
                found = target;
                return true;
            }
        }
        found = null;
        return false;
    }

    public bool IsSelecting()
    {
        return selecting;
    }

    void SetSelecting(bool value)
    {
        selecting = value;
    }

    public CursorState GetSelectedUnit()
    {
        return selectedUnit;
    }

    public void SetSelectedUnit(CursorState unit)
    {
        selectedUnit = unit;
        // selecting always mirrors whether a unit is held.
        SetSelecting(unit != null);
    }

    void ClearCandidates()
    {
        candidateCount = 0;
        // All ten slots are nulled, not just the counted ones, so no slot keeps a piece from an
        // earlier search.
        for (int i = 0; i < candidates.Length; i++)
        {
            candidates[i] = null;
        }
    }

    public void BeginSelection(Point point, CursorState unit)
    {
        SetSelectedUnit(unit);
        // Centres the drag rectangle on the point: a 64 by 32 piece at (100, 200) gives X 68 and Y
        // 184.
        dragBounds = new RectangleF(point.X - unit.bounds.Width / 2, point.Y - unit.bounds.Height / 2, unit.bounds.Width, unit.bounds.Height);
        // Placement and sourcePanel are only updated over an ActionTarget; UpdatePlacement also
        // needs hoveredTarget to be set.
        if (actionTarget != null)
        {
            ViewportScreen screen = actionTarget as ViewportScreen;
            UpdatePlacement(point);
            sourcePanel = screen.Id;
        }
    }

    /// <summary>
    /// Like BeginSelection, but it also moves ownership when the panel under the cursor has
    /// changed.
    /// </summary>
    public void CompleteMove(Point point, CursorState unit, CursorState previous)
    {
        SetSelectedUnit(unit);
        dragBounds = new RectangleF(point.X - unit.bounds.Width / 2, point.Y - unit.bounds.Height / 2, unit.bounds.Width, unit.bounds.Height);
        if (actionTarget != null)
        {
            UpdatePlacement(point);
            ViewportScreen screen = actionTarget as ViewportScreen;
            // When a piece crosses into another panel, the copy left behind in the previous panel
            // is removed before sourcePanel is updated.
            if (sourcePanel != screen.Id)
            {
                (AppContext.Panels[sourcePanel] as ActionTarget).RemovePiece(previous);
            }
            sourcePanel = screen.Id;
        }
    }

    public void CancelSelection()
    {
        if (actionTarget != null)
        {
            ViewportScreen screen = actionTarget as ViewportScreen;
            // If the piece now sits in a different panel from the one it came from, it is removed
            // from its source panel before the selection is dropped.
            if (sourcePanel != screen.Id)
            {
                (AppContext.Panels[sourcePanel] as ActionTarget).RemovePiece(GetSelectedUnit());
            }
        }
        SetSelectedUnit(null);
        ClearCandidates();
    }

    /// <summary>
    /// Always removes the held piece from sourcePanel and then clears the selection, so sourcePanel
    /// must name an ActionTarget panel. ConfirmDialog calls this after resolving an action, and a
    /// click outside every panel calls it too.
    /// </summary>
    public void ConfirmSelection()
    {
        (AppContext.Panels[sourcePanel] as ActionTarget).RemovePiece(GetSelectedUnit());
        SetSelectedUnit(null);
        ClearCandidates();
    }

    void UpdatePlacement(Point point)
    {
        // Shifting the cell counts left by 5 gives pixels: a sprite 2 cells wide and 3 high yields
        // 64 by 96.
        placementRect.Width = GetSelectedUnit().Unit.Source.Sprite.CellSize.Width << 5;
        placementRect.Height = GetSelectedUnit().Unit.Source.Sprite.CellSize.Height << 5;
        SnapPlacement(point);
    }

    void SnapPlacement(Point point)
    {
        Rectangle grid = actionTarget.GetGridBounds();
        Point origin = ((ViewportScreen)hoveredTarget).ViewBounds.Location;
        // Adding 16, half a cell, before flooring rounds the top-left corner to the nearest cell.
        // With origin X 0, grid X 10, width 64 and point X 100: (100 - 10 - 32 + 16) / 32 = 2.31,
        // floored to 2, so X becomes 10 + 64 = 74.
        int column = (int)Math.Floor((point.X - (origin.X + grid.X) - placementRect.Width / 2 + 16) / 32f);
        int row = (int)Math.Floor((point.Y - (origin.Y + grid.Y) - placementRect.Height / 2 + 16) / 32f);
        // The stored position adds the grid offset but not the screen origin.
        placementRect.X = grid.X + (column << 5);
        placementRect.Y = grid.Y + (row << 5);
    }

    public void HandleMouseDown(MouseButtons button, Point point)
    {
        // Only the left button is handled; other buttons are ignored.
        if (button == MouseButtons.Left)
        {
            if (FindTargetAt(point, out hoveredTarget))
            {
                actionTarget = hoveredTarget as ActionTarget;
                if (actionTarget != null)
                {
                    Point local = actionTarget.TransformToAbsoluteMousePos(point);
                    Point absolute = AppContext.MainPanel.TransformToAbsoluteMousePos(point);
                    if (IsSelecting())
                    {
                        // While a piece is held, a click on an invalid spot is ignored and the
                        // piece stays held.
                        if (!IsPlacementValid)
                            return;

                        // One overlapped piece means a swap, and if TrySwap fails no place is
                        // tried. A successful swap keeps the selection as it is.
                        if (candidateCount == 1)
                        {
                            if (actionTarget.TrySwap(local, absolute, GetSelectedUnit(), candidates[0]))
                            {
                                AudioManager.PlayEffect((int)AudioManager.SoundId.MenuSelect, AppContext.GetInstance().GetHost());
                                return;
                            }
                        }
                        else if (actionTarget.TryPlace(local, GetSelectedUnit()))
                        {
                            // After a successful place, CancelSelection removes the source-panel
                            // copy if the piece changed panels, then drops the selection.
                            AudioManager.PlayEffect((int)AudioManager.SoundId.MenuSelect, AppContext.GetInstance().GetHost());
                            CancelSelection();
                            return;
                        }
                    }
                    else if (candidateCount == 1 && actionTarget.ReleasePiece(candidates[0]))
                    {
                        AudioManager.PlayEffect((int)AudioManager.SoundId.MenuSelect, AppContext.GetInstance().GetHost());
                        // Pickup: a single piece under the cursor that the panel agrees to release
                        // becomes the held piece, centred on the absolute point.
                        BeginSelection(absolute, candidates[0]);
                        return;
                    }
                }
            }
            else
            {
                // A click outside every panel while a piece is held confirms the selection, which
                // removes the piece from its source panel, and then asks the host for a relayout.
                actionTarget = null;
                if (IsSelecting())
                {
                    ConfirmSelection();
                    AppContext.GetInstance().GetHost().SetNeedsRelayout(true);
                }
            }
        }
    }

    public void HandleMouseMove(Point point, int deltaX, int deltaY)
    {
        // Candidates are cleared on every move, so the count only reflects the current position.
        ClearCandidates();
        if (IsSelecting())
        {
            // The drag follows the mouse in map units: a delta of 10 at scale 2 moves the
            // rectangle by 5. Y moves opposite to the mouse delta.
            dragBounds.X += deltaX / AppContext.Map.Scale;
            dragBounds.Y -= deltaY / AppContext.Map.Scale;
        }

        if (FindTargetAt(point, out hoveredTarget))
        {
            Point local = hoveredTarget.TransformToAbsoluteMousePos(point);
            Point absolute = AppContext.MainPanel.TransformToAbsoluteMousePos(point);
            if (IsSelecting())
            {
                actionTarget = hoveredTarget as ActionTarget;
                if (actionTarget != null)
                {
                    // Snapping uses the absolute point, while the overlap and placement checks use
                    // the panel-local point.
                    SnapPlacement(absolute);
                    candidateCount = actionTarget.FindOverlaps(local, GetSelectedUnit(), placementRect, candidates);
                    IsPlacementValid = actionTarget.CanPlace(local, GetSelectedUnit(), placementRect, candidateCount);
                    // A label is laid out for the single overlapped piece only when the held piece
                    // is labeled or carries skill flags; DrawLabel applies the same test.
                    if (((HitResolver.FlagFromCode(GetSelectedUnit().Unit.Source.Id) & HitResolver.PieceFlagMask.Labeled) != 0
                        || CombatRules.ToFlag(GetSelectedUnit().Unit.Source.Id) != CombatRules.SkillFlags.None) && candidateCount == 1)
                    {
                        labelLayout = hoveredTarget.GetLabelLayout(candidates[0], AppContext.Map.PixelSizeX, AppContext.Map.PixelSizeY);
                        return;
                    }
                }
            }
            else
            {
                // When no piece is held, the pieces under the cursor become candidates, and a
                // single one gets a label layout.
                candidateCount = hoveredTarget.FindPiecesAt(local, candidates);
                if (candidateCount == 1)
                {
                    labelLayout = hoveredTarget.GetLabelLayout(candidates[0], AppContext.Map.PixelSizeX, AppContext.Map.PixelSizeY);
                    return;
                }
            }
        }
        else
        {
            // Leaving every panel drops the action target, which also turns off the placement
            // preview.
            actionTarget = null;
        }
    }

    public void HandleHover(Point point, int value)
    {
        // Reuses the panel from the last move or click; it does nothing when no panel is hovered
        // or while a piece is held.
        if (hoveredTarget != null)
        {
            Point local = hoveredTarget.TransformToAbsoluteMousePos(point);
            if (!IsSelecting())
            {
                candidateCount = hoveredTarget.FindPiecesAt(local, candidates);
                if (candidateCount == 1)
                {
                    labelLayout = hoveredTarget.GetLabelLayout(candidates[0], AppContext.Map.PixelSizeX, AppContext.Map.PixelSizeY);
                }
            }
        }
    }

    public static PanelId GetOwnerForKind(CursorState unit)
    {
        // Maps the piece's placement kind to the panel that owns it; any other kind throws.
        switch (unit.kind)
        {
            case CursorState.PlacementMode.Unplaced:
            case CursorState.PlacementMode.Floor:
            case CursorState.PlacementMode.Wall:
            case CursorState.PlacementMode.Ceiling:
                return PanelId.Placement;
            case CursorState.PlacementMode.Storage:
                return PanelId.ItemPlacement;
            case CursorState.PlacementMode.Shop:
                return PanelId.ItemList;
            default:
                throw new Exception();
        }
    }

    public void DrawSelection()
    {
        float scale = AppContext.Map.Scale;
        float pixelX = AppContext.Map.PixelSizeX;
        float pixelY = AppContext.Map.PixelSizeY;
        GL.Viewport(AppContext.Map.Bounds);
        // The label is drawn first, so the dragged piece is drawn over it.
        DrawLabel(scale, pixelX, pixelY);
        DrawDraggedPiece(scale, pixelX, pixelY);
    }

    void DrawDraggedPiece(float scale, float pixelX, float pixelY)
    {
        // Nothing is drawn unless a piece is held and its isVisible flag is set.
        if (IsSelecting() && GetSelectedUnit().isVisible)
        {
            DrawPlacementArea(scale, pixelX, pixelY);

            // Rows is split into column Rows % 8 and row Rows / 8 of 32-pixel cells in a 256-pixel
            // sheet. Rows 10 gives u = 2 * 32 / 256 = 0.25 and v = 1 * 32 / 256 = 0.125, and a
            // width of 2 cells spans 0.25.
            float u = GetSelectedUnit().Unit.Source.Sprite.Rows % 8 * 32 * (1f / 256f);
            float v = GetSelectedUnit().Unit.Source.Sprite.Rows / 8 * 32 * (1f / 256f);
            float width = GetSelectedUnit().Unit.Source.Sprite.CellSize.Width * 32 * (1f / 256f);
            float height = GetSelectedUnit().Unit.Source.Sprite.CellSize.Height * 32 * (1f / 256f);

            GL.Enable(EnableCap.Texture2D);
            // The texture to bind is taken from Sprite.Columns.
            RenderState.BindTexture(GetSelectedUnit().Unit.Source.Sprite.Columns, false, true, false);

            GL.Begin(PrimitiveType.Quads);

            GL.TexCoord2(u, v);
            // Map coordinates are scaled, truncated to whole pixels and mapped into -1..1 with the
            // pixel sizes; Y is measured down from the top.
            GL.Vertex2(-1f + (int)(dragBounds.X * scale) * pixelX, 1f - (int)(dragBounds.Bottom * scale) * pixelY);

            GL.TexCoord2(u + width, v);
            GL.Vertex2(-1f + (int)(dragBounds.Right * scale) * pixelX, 1f - (int)(dragBounds.Bottom * scale) * pixelY);

            GL.TexCoord2(u + width, v + height);
            GL.Vertex2(-1f + (int)(dragBounds.Right * scale) * pixelX, 1f - (int)(dragBounds.Y * scale) * pixelY);

            GL.TexCoord2(u, v + height);
            GL.Vertex2(-1f + (int)(dragBounds.X * scale) * pixelX, 1f - (int)(dragBounds.Y * scale) * pixelY);

            GL.End();
        }
    }

    void DrawPlacementArea(float scale, float pixelX, float pixelY)
    {
        // No preview is drawn unless the cursor is over an ActionTarget.
        if (actionTarget == null)
            return;

        GL.PushMatrix();

        ViewportScreen screen = hoveredTarget as ViewportScreen;
        // For right-anchored panels the preview is shifted by 2 minus the panel's width in clip
        // units, which places it relative to the right edge.
        if ((screen.Anchor & AnchorStyles.Right) != 0)
        {
            GL.Translate(2f - screen.ContentBounds.Width * pixelX, 0f, 0f);
        }

        Rectangle area = placementRect;
        // Clipped to the grid so the highlight never extends past it.
        area.Intersect(actionTarget.GetGridBounds());

        GL.Disable(EnableCap.Texture2D);
        GL.Begin(PrimitiveType.Quads);

        // Translucent blue marks a valid spot and translucent red an invalid one, both at alpha
        // 0.25.
        if (IsPlacementValid)
            GL.Color4(0d, 0d, 0.99609375, 0.25);
        else
            GL.Color4(0.99609375, 0d, 0d, 0.25);

        GL.Vertex2(-1f + (int)(area.X * scale) * pixelX, 1f - (int)(area.Bottom * scale) * pixelY);
        GL.Vertex2(-1f + (int)(area.Right * scale) * pixelX, 1f - (int)(area.Bottom * scale) * pixelY);
        GL.Vertex2(-1f + (int)(area.Right * scale) * pixelX, 1f - (int)(area.Y * scale) * pixelY);
        GL.Vertex2(-1f + (int)(area.X * scale) * pixelX, 1f - (int)(area.Y * scale) * pixelY);

        GL.End();
        // PopMatrix undoes the right-anchor shift before the dragged piece is drawn.
        GL.PopMatrix();
    }

    void DrawLabel(float scale, float pixelX, float pixelY)
    {
        // A label shows when no piece is held, or when the held piece is labeled or skill-flagged.
        // In both cases it needs exactly one candidate, the piece whose labelLayout was computed.
        if (!IsSelecting()
            || (HitResolver.FlagFromCode(GetSelectedUnit().Unit.Source.Id) & HitResolver.PieceFlagMask.Labeled) != 0
            || CombatRules.ToFlag(GetSelectedUnit().Unit.Source.Id) != CombatRules.SkillFlags.None)
        {
            if (candidateCount == 1)
            {
                CursorState piece = candidates[0];

                Utl.TextBuilder text = new Utl.TextBuilder();
                text.SetColor(new Vector4(1f, 1f, 1f, 1f));
                text.SetOutlineColor(new Vector4(0f, 0f, 0f, 1f));
                text.SetFontSize((int)(9f * scale));
                text.SetScaleX(pixelX);
                text.SetScaleY(pixelY);
                text.SetTextColor(Utl.TextColor.Outlined);
                text.Position = new Vector3(labelLayout.X, labelLayout.Y, 0f);
                text.SetAlignment(Utl.TextAlignment.Center);
                text.SetDrop(labelLayout.Alignment);

                string label;
                // A piece with a description shows its name, a level suffix when LevelOffset is
                // positive, a damage part when StackCount is positive, a separator and the
                // description. Other pieces show only their name.
                if (piece.Unit.Description != string.Empty)
                {
                    string damage = string.Empty;
                    if (piece.Unit.StackCount > 0)
                    {
                        // Only the four listed elements produce a damage part; any other element
                        // leaves it empty.
                        switch (piece.Unit.Element)
                        {
                            case DamageKind.Physical:
                                damage = string.Format(StringDecoder.LookupString(-1118858746), piece.Unit.StackCount);
                                break;
                            case DamageKind.Fire:
                                damage = string.Format(StringDecoder.LookupString(-1118858731), piece.Unit.StackCount);
                                break;
                            case DamageKind.Ice:
                                damage = string.Format(StringDecoder.LookupString(-1118858524), piece.Unit.StackCount);
                                break;
                            case DamageKind.Lightning:
                                damage = string.Format(StringDecoder.LookupString(-1118858509), piece.Unit.StackCount);
                                break;
                        }
                    }
                    label = piece.Unit.Source.GetName()
                        + (piece.Unit.LevelOffset > 0 ? StringDecoder.LookupString(-1118858558) + piece.Unit.LevelOffset.ToString() : string.Empty)
                        + damage + StringDecoder.LookupString(-1118858539) + piece.Unit.Description;
                }
                else
                {
                    label = piece.Unit.Source.GetName();
                }

                Size size = Utl.MeasureText(label, text);

                // Keeps the label on screen: the edges at half the measured width either side of X
                // are tested against -1 and 1, and any overflow is shifted back. X 0.9, width 100
                // and pixel size 0.01 give a right edge of 1.4, so the text moves left by 0.4, to
                // 0.5.
                float left = labelLayout.X - size.Width / 2 * pixelX;
                if (left < -1f)
                    text.Position.X += -1f - left;

                float right = labelLayout.X + size.Width / 2 * pixelX;
                if (right > 1f)
                    text.Position.X -= right - 1f;

                // A label meant to sit above the piece that would pass the top edge is flipped
                // below, 40 map pixels further down from the piece's bounds Y.
                if (labelLayout.Alignment == Utl.DropResult.Above && labelLayout.Y + size.Height * pixelY > 1f)
                {
                    text.SetDrop(Utl.DropResult.Below);
                    text.Position.Y = 1f - (int)((piece.bounds.Y + 40) * scale) * pixelY;
                }

                Utl.DrawText(label, text, AppContext.GetInstance().GetHost().Textures, false);
            }
        }
    }

    /// <summary>
    /// Screen position and drop side of a hover label, produced by GetLabelLayout on a move or
    /// hover and read by DrawLabel; the readonly fields keep each value fixed once built.
    /// </summary>
    public struct LabelLayout
    {
        public readonly float X;
        public readonly float Y;
        public readonly Utl.DropResult Alignment;

        public LabelLayout(float x, float y, Utl.DropResult alignment)
        {
            X = x;
            Y = y;
            Alignment = alignment;
        }
    }
}
