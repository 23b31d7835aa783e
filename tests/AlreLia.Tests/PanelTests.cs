using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Xunit;

namespace AlreLia.Tests
{
    // PlacementScreen, ItemPlacementScene and HudScreen build their buttons from hidden strings in
    // their constructors, so they are made here without them and given the fields their
    // constructors and AppContext.BuildPanels would set. A drop, swap or pick-up clicked through
    // MouseSelectionHandler.HandleMouseDown plays a sound whose file name is a hidden string
    // (AudioManager.cs:337), so those steps call the ActionTarget members HandleMouseDown calls.
    [Collection("Session")]
    public class PanelTests : IDisposable
    {
        // One panel pixel is one window pixel: the panels and the map all cover 300 x 600.
        private static readonly Rectangle Area = new Rectangle(0, 0, 300, 600);

        private readonly HudScreen savedMain = AppContext.MainPanel;
        private readonly Dictionary<PanelId, DialogScreen> savedPanels = new Dictionary<PanelId, DialogScreen>(AppContext.Panels);
        private readonly Rectangle savedViewport = AppContext.Map.Bounds;
        private readonly float savedScale = AppContext.Map.Scale;
        private readonly HudScreen hud = Make<HudScreen>();
        private readonly MouseSelectionHandler handler = new MouseSelectionHandler();
        private readonly PlacementScreen screen = Make<PlacementScreen>();

        public PanelTests()
        {
            hud.Mouse = handler;
            Place(hud);
            AppContext.MainPanel = hud;
            screen.pieces = new List<CursorState>();
            screen.currentLayer = CursorState.PlacementMode.Layer1;
            screen.Id = PanelId.Placement;
            Place(screen);
            screen.SetEnabled(true);
            AppContext.Panels[PanelId.Placement] = screen;
            AppContext.Map.Bounds = Area;
            AppContext.Map.Scale = 1f;
            handler.RegisterTarget(screen);
        }

        public void Dispose()
        {
            AppContext.MainPanel = savedMain;
            AppContext.Panels.Clear();
            foreach (KeyValuePair<PanelId, DialogScreen> entry in savedPanels)
                AppContext.Panels.Add(entry.Key, entry.Value);
            AppContext.Map.Bounds = savedViewport;
            AppContext.Map.Scale = savedScale;
        }

        private static T Make<T>()
        {
            return (T)FormatterServices.GetUninitializedObject(typeof(T));
        }

        private static void Place(ViewportScreen panel)
        {
            panel.ViewBounds = Area;
            panel.ContentBounds = Area;
            panel.ViewportBounds = Area;
            panel.Items = new List<UiElement>();
        }

        // A piece of a kind without an equipment slot, rule flag or skill, `width` x `height` cells.
        private static CursorState Piece(int width, int height)
        {
            return new CursorState(new ItemTooltip(new PlacedPiece(((int)EntryCategory.StartEnd << 8) + 1, "piece", null, new SpriteSheetInfo(0, 0, new Size(width, height)), null, EntryFlags.Both)));
        }

        private CursorState Put(int width, int height, int column, int row)
        {
            CursorState piece = Piece(width, height);
            Assert.True(screen.PlaceAt(piece, column, row, CursorState.PlacementMode.Layer1, false, null));
            screen.Attach(piece);
            return piece;
        }

        private static Rectangle Cell(int column, int row, int width, int height)
        {
            return new Rectangle(9 + column * 32, 275 + row * 32, width * 32, height * 32);
        }

        // Pointer at the centre of a width x height piece whose top-left corner is on the cell.
        private static Point Centre(int column, int row, int width, int height)
        {
            return new Point(9 + column * 32 + width * 16, 275 + row * 32 + height * 16);
        }

        [Fact]
        public void GridPlacementKeepsPiecesInsideTheBoardAndApartOnTheirPage()
        {
            CursorState big = Put(2, 2, 2, 1);
            Assert.Equal(Cell(2, 1, 2, 2), big.bounds);
            Assert.Equal(new Point(2, 1), big.position);

            CursorState small = Piece(1, 1);
            Assert.False(screen.PlaceAt(small, 3, 2, CursorState.PlacementMode.Layer1, false, null));
            Assert.False(screen.CanPlaceAt(small, null, new Point(3, 2)));
            Assert.True(screen.PlaceAt(small, 3, 2, CursorState.PlacementMode.Layer2, false, null));
            Assert.Equal(CursorState.PlacementMode.Layer2, small.kind);
            // The board is 9 x 5 cells, so a 2-wide piece cannot start in column 8 nor row -1.
            Assert.False(screen.PlaceAt(Piece(2, 1), 8, 0, CursorState.PlacementMode.Layer1, false, null));
            Assert.False(screen.PlaceAt(Piece(1, 1), 0, -1, CursorState.PlacementMode.Layer1, false, null));
        }

        [Fact]
        public void FreeSpotsAreSearchedDownEachColumnThenOnTheNextPage()
        {
            Put(1, 1, 0, 0);
            CursorState next = Piece(1, 1);
            Assert.True(screen.MoveTo(next, null, true));
            Assert.Equal(Cell(0, 1, 1, 1), next.bounds);
            Assert.Contains(next, screen.pieces);

            screen.pieces.Clear();
            Put(9, 5, 0, 0);
            CursorState overflow = Piece(1, 1);
            Assert.True(screen.MoveTo(overflow, null, true));
            Assert.Equal(CursorState.PlacementMode.Layer2, overflow.kind);
            Assert.Equal(Cell(0, 0, 1, 1), overflow.bounds);
            // The panel turns to the page the piece went to.
            Assert.Equal(CursorState.PlacementMode.Layer2, screen.currentLayer);
        }

        [Fact]
        public void PickedUpPieceIsCheckedAlongTheDragAndDroppedOnTheCellUnderIt()
        {
            Put(1, 1, 0, 0);
            CursorState other = Put(1, 1, 1, 1);
            CursorState held = Put(2, 2, 5, 0);

            // Hovering finds the piece under the pointer and marks it.
            handler.HandleMouseMove(new Point(9 + 5 * 32 + 10, 275 + 10), 0, 0);
            Assert.Equal(1, handler.candidateCount);
            Assert.Same(held, handler.candidates[0]);
            Assert.True(held.isSelected);
            handler.HandleMouseMove(Centre(4, 3, 1, 1), 0, 0);
            Assert.Equal(0, handler.candidateCount);
            Assert.False(held.isSelected);

            // A press on an empty cell makes the panel the drop target; picking up then releases
            // the piece and starts the drag, as HandleMouseDown does on a piece.
            handler.HandleMouseDown(MouseButtons.Left, Centre(4, 3, 1, 1));
            Assert.True(((ActionTarget)screen).ReleasePiece(held));
            handler.BeginSelection(Centre(5, 0, 2, 2), held);
            Assert.True(handler.IsSelecting());
            Assert.Equal(PanelId.Placement, handler.sourcePanel);

            // Over both small pieces: two overlaps cannot be swapped.
            handler.HandleMouseMove(Centre(0, 0, 2, 2), 0, 0);
            Assert.Equal(2, handler.candidateCount);
            Assert.False(handler.IsPlacementValid);
            // Over one piece: valid, a drop there swaps.
            handler.HandleMouseMove(Centre(0, 1, 2, 2), 0, 0);
            Assert.Equal(1, handler.candidateCount);
            Assert.Same(other, handler.candidates[0]);
            Assert.True(handler.IsPlacementValid);
            // Snapped to column 8, hanging over the right edge of the board.
            handler.HandleMouseMove(new Point(290, 371), 0, 0);
            Assert.False(handler.IsPlacementValid);
            // Pieces on another page are no obstacle.
            screen.currentLayer = CursorState.PlacementMode.Layer2;
            handler.HandleMouseMove(Centre(0, 0, 2, 2), 0, 0);
            Assert.Equal(0, handler.candidateCount);
            Assert.True(handler.IsPlacementValid);
            screen.currentLayer = CursorState.PlacementMode.Layer1;

            handler.HandleMouseMove(Centre(0, 3, 2, 2), 0, 0);
            Assert.True(handler.IsPlacementValid);
            Assert.True(((ActionTarget)screen).TryPlace(Centre(0, 3, 2, 2), held));
            Assert.Equal(Cell(0, 3, 2, 2), held.bounds);
            // Moved within the panel, so it is not added a second time.
            Assert.Equal(3, screen.pieces.Count);
            Assert.False(((ActionTarget)screen).TryPlace(Centre(0, 0, 2, 2), Piece(2, 2)));
        }

        [Fact]
        public void DroppingOnOnePieceSwapsThemAndTakesInAPieceFromAnotherPanel()
        {
            CursorState under = Put(1, 1, 3, 2);
            CursorState held = Piece(1, 1);
            handler.SetSelectedUnit(held);
            handler.sourcePanel = PanelId.ItemPlacement;

            Assert.True(((ActionTarget)screen).TrySwap(Centre(3, 2, 1, 1), Centre(3, 2, 1, 1), held, under));

            Assert.Equal(Cell(3, 2, 1, 1), held.bounds);
            Assert.Contains(held, screen.pieces);
            Assert.Same(under, handler.GetSelectedUnit());
        }

        [Fact]
        public void ConfirmingADropOutsideDiscardsThePieceFromThePanelItCameFrom()
        {
            CursorState held = Put(1, 1, 0, 0);
            handler.SetSelectedUnit(held);
            handler.sourcePanel = PanelId.Placement;

            handler.ConfirmSelection();

            Assert.DoesNotContain(held, screen.pieces);
            Assert.False(handler.IsSelecting());
            // A consumed piece is removed from the panel that holds its kind.
            Assert.Equal(PanelId.Placement, MouseSelectionHandler.GetOwnerForKind(held));
            held.kind = CursorState.PlacementMode.Placed;
            Assert.Equal(PanelId.ItemPlacement, MouseSelectionHandler.GetOwnerForKind(held));
        }

        [Fact]
        public void StoragePlacementSnapsToCellsWithoutOverlap()
        {
            ItemPlacementScene storage = Make<ItemPlacementScene>();
            storage.PlacedItems = new List<CursorState>();
            storage.Id = PanelId.ItemPlacement;
            handler.sourcePanel = PanelId.Placement;
            CursorState first = Piece(2, 1);
            CursorState second = Piece(1, 1);

            // Centre (54, 91) rounds to the cell at column 1, row 0 of the play area at (6, 75).
            Assert.True(((ActionTarget)storage).TryPlace(new Point(54, 91), first));
            Assert.Equal(new Rectangle(38, 75, 64, 32), first.bounds);
            Assert.Equal(CursorState.PlacementMode.Placed, first.kind);
            Assert.Contains(first, storage.PlacedItems);
            Assert.False(((ActionTarget)storage).TryPlace(new Point(86, 91), second));
            Assert.False(((ActionTarget)storage).TryPlace(new Point(3, 91), second));
            // Moving a placed item to another cell keeps it in the list once.
            Assert.True(storage.TryMoveItemToCell(first, 3, 0));
            Assert.Single(storage.PlacedItems);
        }

        [Fact]
        public void ConfirmingAStoneOnAPieceRaisesItAndShowsTheHiddenStoneAgain()
        {
            CursorState weapon = Put(1, 1, 0, 0);
            CursorState stone = new CursorState(new ItemTooltip(new PlacedPiece(25616, "stone", null, new SpriteSheetInfo(0, 0, new Size(1, 1)), null, EntryFlags.Both)));
            screen.Attach(stone);
            handler.SetSelectedUnit(stone);
            handler.sourcePanel = PanelId.Placement;
            ConfirmDialog dialog = Make<ConfirmDialog>();
            ViewerState savedHost = AppContext.GetInstance().GetHost();
            AppContext.GetInstance().SetHost(new ViewerState());
            try
            {
                dialog.StartAction(weapon, stone);
                Assert.False(stone.isVisible);
                typeof(ConfirmDialog).GetMethod("OnConfirm", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { null });
                Assert.Equal(1, weapon.Unit.LevelOffset);
                Assert.DoesNotContain(stone, screen.pieces);
                Assert.True(stone.isVisible);
            }
            finally
            {
                AppContext.GetInstance().SetHost(savedHost);
            }
        }

        [Fact]
        public void SidePanelsOpenOnePerSideAndASecondPressClosesThem()
        {
            DialogScreen list = Panel(PanelId.ItemList);
            DialogScreen attributes = Panel(PanelId.AttributePoints);

            hud.ShowPanel(PanelId.ItemList);
            hud.ShowPanel(PanelId.Placement);
            Assert.True(list.IsEnabled());
            Assert.Same(screen, hud.ActiveRightPanel);

            hud.ShowPanel(PanelId.AttributePoints);
            Assert.False(list.IsEnabled());
            Assert.True(attributes.IsEnabled());
            Assert.Same(screen, hud.ActiveRightPanel);

            hud.ShowPanel(PanelId.AttributePoints);
            Assert.False(attributes.IsEnabled());
            Assert.Null(hud.ActiveLeftPanel);

            // The placement panel stays open while a piece is held.
            handler.SetSelectedUnit(Piece(1, 1));
            hud.ShowPanel(PanelId.Placement);
            Assert.True(screen.IsEnabled());
            handler.SetSelectedUnit(null);
            hud.ShowPanel(PanelId.Placement);
            Assert.False(screen.IsEnabled());
        }

        private static DialogScreen Panel(PanelId id)
        {
            DialogScreen panel = new DialogScreen(id, new Size(300, 600), MessageBoxButtons.AbortRetryIgnore, DockMode.Docked);
            AppContext.Panels[id] = panel;
            return panel;
        }

        [Fact]
        public void ADropBesideThePanelIsLeftToThePanelUnderThePointer()
        {
            DialogScreen list = Panel(PanelId.ItemList);
            list.ContentBounds = new Rectangle(400, 0, 100, 100);
            list.SetEnabled(true);
            ViewerState savedHost = AppContext.GetInstance().GetHost();
            AppContext.GetInstance().SetHost(new ViewerState());
            try
            {
                // GlView_MouseDown keeps the pointer in CursorPosition.
                AppContext.GetInstance().GetHost().CursorPosition = new Point(450, 50);
                Assert.False(((ActionTarget)screen).TryPlace(new Point(450, 50), Piece(1, 1)));
                AppContext.GetInstance().GetHost().CursorPosition = new Point(450, 150);
                Assert.True(((ActionTarget)screen).TryPlace(new Point(450, 150), Piece(1, 1)));
            }
            finally
            {
                AppContext.GetInstance().SetHost(savedHost);
            }
        }

        private sealed class DrawCounter : DialogScreen
        {
            public int Draws;

            public DrawCounter() : base(PanelId.ItemList, new Size(300, 600), MessageBoxButtons.AbortRetryIgnore, DockMode.Docked)
            {
            }

            public override void OnRender(ViewerState state, float elapsed)
            {
                Draws++;
            }
        }

        [Fact]
        public void TheItemListTurnedOnByTheHudButtonIsDrawnOverTheHud()
        {
            DrawCounter list = new DrawCounter();
            AppContext.Panels[PanelId.ItemList] = list;

            // The HUD's item-list button enables the registered list directly.
            list.SetEnabled(true);
            Fendavio.FrameUpdater.DrawPanels(new ViewerState());
            Assert.Equal(1, list.Draws);

            // Opened as the HUD's left panel, the HUD draws it.
            list.SetEnabled(false);
            hud.ShowPanel(PanelId.ItemList);
            Fendavio.FrameUpdater.DrawPanels(new ViewerState());
            Assert.Equal(1, list.Draws);
        }

        [Fact]
        public void RelativePanelsKeepTheirOffsetFromTheirCornerAndOthersAreCentred()
        {
            DialogScreen right = new DialogScreen(PanelId.Placement, new Size(300, 600), MessageBoxButtons.AbortRetryIgnore, DockMode.Docked);
            right.Offset = new Point(300, 0);
            right.Anchoring = AnchorMode.Relative;
            right.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            right.ScaleWithViewport = true;
            DialogScreen centred = new DialogScreen(PanelId.Login, new Size(250, 240), MessageBoxButtons.AbortRetryIgnore, DockMode.Docked);
            centred.ScaleWithViewport = true;

            right.OnResize(1200, 900);
            centred.OnResize(1200, 900);

            Assert.Equal(new Rectangle(750, 0, 450, 900), right.ContentBounds);
            Assert.Equal(new Rectangle(413, 270, 375, 360), centred.ContentBounds);
        }

        [Fact]
        public void ButtonsFollowThePointerInAndOut()
        {
            DialogScreen dialog = new DialogScreen(PanelId.Help, new Size(200, 100), MessageBoxButtons.AbortRetryIgnore, DockMode.Floating);
            dialog.SetEnabled(true);
            ButtonControl button = new ButtonControl("b", string.Empty, new RectangleF(10, 10, 50, 20), dialog);
            dialog.Items.Add(button);

            Assert.True(button.IsEnabledState());
            dialog.HandleMouseMove(MouseButtons.None, new Point(20, 15), 0, 0);
            Assert.False(button.IsEnabledState());
            dialog.HandleMouseMove(MouseButtons.None, new Point(100, 80), 0, 0);
            Assert.True(button.IsEnabledState());
            Assert.False(button.IsHighlighted());
        }

        // Runs a test on the attribute screen with plain spinners and plus buttons, over a session
        // of its own. The spinners get no change handler: the real one compares hidden captions.
        private static void WithAttributes(Action<AttributePointsScene, SpinnerControl[], MovementController.CharacterStats> test)
        {
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            AttributePointsScene scene = Make<AttributePointsScene>();
            SpinnerControl[] spinners = new SpinnerControl[5];
            string[] names = { "A", "B", "C", "D", "E" };
            for (int i = 0; i < 5; i++)
            {
                spinners[i] = new SpinnerControl(names[i], string.Empty, Rectangle.Empty, 0, false, null, null);
                typeof(AttributePointsScene).GetField(names[i] + "Spinner", flags).SetValue(scene, spinners[i]);
                typeof(AttributePointsScene).GetField(names[i] + "Increase", flags).SetValue(scene, new ButtonControl(names[i], string.Empty, RectangleF.Empty, scene));
            }
            MovementController savedSession = AppContext.GetInstance().GetSession();
            MovementController session = Make<MovementController>();
            session.Stats = new MovementController.CharacterStats();
            AppContext.GetInstance().SetSession(session);
            try
            {
                test(scene, spinners, session.Stats);
            }
            finally
            {
                AppContext.GetInstance().SetSession(savedSession);
            }
        }

        [Fact]
        public void AttributeSpinnersTakeTheSessionValuesWhateverTheyHeldBefore()
        {
            WithAttributes((scene, spinners, stats) =>
            {
                stats.Defense = 400;
                scene.OnInitialize();
                // Shown again for a session whose Power is above the 152 left over from before.
                stats.Power = 300;
                stats.Defense = 5;
                scene.OnInitialize();
                Assert.Equal(new[] { 300m, 5m, 5m, 5m, 5m }, Array.ConvertAll(spinners, s => s.valueBox.Value));
            });
        }

        [Fact]
        public void PointsToTheNextLevelCountTheWholeGap()
        {
            WithAttributes((scene, spinners, stats) =>
            {
                MethodInfo refresh = typeof(AttributePointsScene).GetMethod("Spinner_ValueChanged", BindingFlags.NonPublic | BindingFlags.Instance);
                // Level 2 starts at a sum of 31 and level 3 at 34.
                spinners[0].valueBox.Value = 33;
                refresh.Invoke(scene, new object[] { null });
                Assert.Equal(new[] { 2, 1 }, new[] { stats.Level, stats.PointsToNextLevel });
                spinners[0].valueBox.Value = 30;
                refresh.Invoke(scene, new object[] { null });
                Assert.Equal(new[] { 1, 1 }, new[] { stats.Level, stats.PointsToNextLevel });
            });
        }

        [Fact]
        public void AnEmptyCandidateListIsNotShown()
        {
            CandidateListScreen list = new CandidateListScreen(PanelId.CandidateList, new Size(150, 250), MessageBoxButtons.AbortRetryIgnore, DockMode.Floating);
            TextEditor editor = new TextEditor("name", string.Empty, new Rectangle(0, 0, 200, 20), 0, false, screen);
            Size savedClient = AppContext.Map.ClientSize;
            AppContext.Map.ClientSize = Area.Size;
            try
            {
                list.OnCandidatesChanged(editor, new Fendavio.Utl.ImeTextBox.ImeCandidateEventArgs(0, new string[0]));
                // OnRender divides by the number of candidates.
                Assert.False(list.IsEnabled());
            }
            finally
            {
                editor.GetTextBox().Dispose();
                AppContext.Map.ClientSize = savedClient;
            }
        }
    }
}
