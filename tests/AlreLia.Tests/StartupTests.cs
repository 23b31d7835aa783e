using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.Serialization;
using Fendavio;
using OpenTK;
using Xunit;

// The tests share the program's static state (AppContext, its map and panels), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlreLia.Tests
{
    // The start path itself (AlreLia constructor, AppContext.Start, GlView_Load) and a warp (which
    // loads the zone's collision flags through ResourcePathResolver) reach hidden strings, so
    // these tests start behind them: on the view map, its chunk manager and the worker's
    // cursor-zone step.
    [Collection("Session")]
    public class StartupTests
    {
        // A resize (NotifyViewportResized, TileLoader.BuildScene) sets the view: a window wider
        // than 16:9 gets a centred 16:9 view, and the UI scale follows a 600-pixel-high base.
        [Fact]
        public void ResizeCentresA16By9ViewAndScalesAgainst600Pixels()
        {
            var map = new AppContext.WorldMap();

            map.SetViewSize(1920, 900);
            Assert.Equal(new Rectangle(160, 0, 1600, 900), map.Bounds);
            Assert.Equal(new Size(1920, 900), map.ClientSize);
            Assert.Equal(1.5f, map.Scale, 4);
            Assert.Equal(2f / 1600f, map.PixelSizeX, 6);

            map.SetViewSize(800, 600);
            Assert.Equal(new Rectangle(0, 0, 800, 600), map.Bounds);
            Assert.Equal(1f, map.Scale, 4);
        }

        // Moving the view (W/A/S/D, right drag) raises the sector callback (TileLoader's partial
        // load) only on entering another sector, with its area id, and the camera handler
        // (AudioManager's listener) on every move; the cell follows the position.
        [Fact]
        public void MovingRaisesTheSectorCallbackOnlyOnEnteringAnotherSector()
        {
            var map = new AppContext.WorldMap();
            var entered = new List<int>();
            int moves = 0;
            map.AddSectorEnteredHandler(new AppContext.WorldMap.IndexCallback(entered.Add));
            map.AddCameraMovedHandler((x, y, z) => moves++);

            map.WarpTo(3, 700f, 1300f, false);
            map.SetPosition(710f, 1310f);
            map.SetPosition(1290f, 1310f);

            Assert.Equal(new[] { 30102, 30202 }, entered);
            Assert.Equal(3, moves);
            Assert.Equal(30202, map.GetMapId());
            Assert.Equal(new[] { 2, 2 }, map.GetSector());
            Assert.Equal(new[] { 258, 0, 262 }, map.GetCell());
        }

        // Cells are 5 world units (2048 per zone side, one collision flag each) and "in range"
        // is a radius on the ground plane.
        [Fact]
        public void CellLookupAndRangeCheck()
        {
            Assert.Equal(new[] { 2, 0, -1 }, AppContext.ChunkManager.GetCell(new Vector3(14.9f, 3f, -0.1f)));

            AppContext.ChunkManager chunks = new AppContext.WorldMap().Chunks;
            Assert.True(chunks.Locate(new[] { 10, 0, 10 }, new[] { 13, 5, 14 }, 5));
            Assert.False(chunks.Locate(new[] { 10, 0, 10 }, new[] { 14, 0, 14 }, 5));
        }

        // Walking to an actor (MovementController.BeginMove) goes to the cell range cells short of
        // it on the line of approach; blocked cells there are skipped toward the actor, and with
        // all of them blocked the actor's own cell is the goal.
        [Fact]
        public void FindPathStopsShortOfTheTargetAndSkipsBlockedCells()
        {
            bool[] blocked = AppContext.Map.Chunks.CollisionFlags;
            int[] target = { 1900, 0, 1900 };
            int[] flagged = { AppContext.ChunkManager.FlagIndex(1895, 1900), AppContext.ChunkManager.FlagIndex(1896, 1900), AppContext.ChunkManager.FlagIndex(1900, 1899) };

            // Heading 90 is along +x, so the actor is approached from -x; heading 0 from -z.
            Assert.Equal(new[] { 1895, 0, 1900 }, AppContext.ChunkManager.FindPath(target, 90f, 5));
            try
            {
                foreach (int i in flagged)
                {
                    blocked[i] = true;
                }
                Assert.Equal(new[] { 1897, 0, 1900 }, AppContext.ChunkManager.FindPath(target, 90f, 5));
                Assert.Equal(new[] { 1900, 0, 1900 }, AppContext.ChunkManager.FindPath(target, 0f, 1));
            }
            finally
            {
                foreach (int i in flagged)
                {
                    blocked[i] = false;
                }
            }
        }

        // The worker thread's cursor-zone step maps the view's zone and cell to a music level; a
        // new level asks the worker for a track change.
        [Fact]
        public void CursorZoneStepPicksTheLevelFromZoneAndCell()
        {
            var viewer = (Fendavio.AlreLia)FormatterServices.GetUninitializedObject(typeof(Fendavio.AlreLia));
            // The form was never constructed, so its finalizer must not run.
            System.GC.SuppressFinalize(viewer);
            var state = new ViewerState();
            // Already the tool of that area, so the step does not marshal a cursor change to a UI
            // thread.
            state.Tool = EditTool.Tool1;
            viewer.ViewState = state;
            viewer.AnimationTimer = new System.Windows.Forms.Timer();
            viewer.RefreshTimer = new System.Windows.Forms.Timer();
            viewer.RefreshTimer.Enabled = true;
            ViewerState savedHost = AppContext.GetInstance().GetHost();
            AppContext.GetInstance().SetHost(state);
            try
            {
                // Cell (800, 1400) of zone 0 lies in the Level1 block.
                AppContext.Map.WarpTo(0, 4000f, 7000f, false);
                typeof(Fendavio.AlreLia).GetMethod("UpdateCursorZone", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(viewer, null);

                Assert.Equal(DetailLevel.Level1, state.GetDetailLevel());
                Assert.Equal(Fendavio.AlreLia.ActionRequest.ChangeTrack, viewer.PendingAction);
            }
            finally
            {
                viewer.RefreshTimer.Enabled = false;
                AppContext.GetInstance().SetHost(savedHost);
            }
        }
    }
}
