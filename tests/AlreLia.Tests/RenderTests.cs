/*
 * Runs xunit checks on the viewer's rendering code. The pure math is compared against OpenTK
 * matrices and vectors: the rotation-order transforms, bone matrices, slerp blending, trig tables,
 * camera volume and image region extraction. The GL checks open a small hidden window to get a
 * current context. Any test that changes a shared static saves it first and puts it back in a
 * finally block or in Dispose, so tests in the Session collection don't pass state to each other.
 * These statics include ResourceCache.PageIndex, AppContext.Map, AppContext.Panels, the Display
 * singleton and the bound texture id. Capture builds a minimal display and settings with
 * uninitialized objects and reflection, then asks ShaderViewport for the framebuffer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using Xunit;

namespace AlreLia.Tests
{
    // Geometry and bone math run without GL. The GL tests make their own context (Xvfb + Mesa) and
    // put textures straight into ResourceCache.PageIndex, because loading a texture by resource id
    // resolves its file name through a hidden string (ResourcePathResolver.cs:14-39).
    [Collection("Session")]
    public class RenderTests
    {
        /// <summary>
        /// Checks all 16 elements against an absolute tolerance of 1e-4, because products of float
        /// rotations differ from the reference in the last bits; the failure message names the row
        /// and column.
        /// </summary>
        private static void AssertMatrix(Matrix4 expected, Matrix4 actual)
        {
            for (int row = 0; row < 4; row++)
                for (int col = 0; col < 4; col++)
                    Assert.True(Math.Abs(expected[row, col] - actual[row, col]) < 1e-4f, "element " + row + "," + col);
        }

        /// <summary>
        /// Checks that the Euclidean distance is under 1e-3, a looser bound than the matrix check,
        /// because transformed points such as (100,0,50) carry more float error.
        /// </summary>
        private static void AssertVector(Vector3 expected, Vector3 actual)
        {
            Assert.True((expected - actual).Length < 1e-3f, "expected " + expected + " got " + actual);
        }

        [Fact]
        public void BuildTransformTurnsInTheNamedAxisOrderThenMoves()
        {
            // Each axis gets a different angle so every order yields a different matrix, and a
            // swapped order fails.
            Vector3 degrees = new Vector3(20f, 35f, 50f);
            Vector3 move = new Vector3(1f, 2f, 3f);
            Dictionary<char, Matrix4> axis = new Dictionary<char, Matrix4>
            {
                { 'X', Matrix4.CreateRotationX(MathHelper.DegreesToRadians(degrees.X)) },
                { 'Y', Matrix4.CreateRotationY(MathHelper.DegreesToRadians(degrees.Y)) },
                { 'Z', Matrix4.CreateRotationZ(MathHelper.DegreesToRadians(degrees.Z)) },
            };
            // Each order's name is read as three axis letters, so every name must be exactly three
            // of X, Y and Z. A name such as XYZ expects Rx * Ry * Rz * T: with OpenTK's row
            // vectors the leftmost factor acts first, so the move comes last.
            foreach (GeometryUtil.RotationOrder order in Enum.GetValues(typeof(GeometryUtil.RotationOrder)))
            {
                string name = order.ToString();
                Matrix4 expected = axis[name[0]] * axis[name[1]] * axis[name[2]] * Matrix4.CreateTranslation(move);
                Matrix4 actual;
                GeometryUtil.BuildTransform(order, ref degrees, ref move, out actual);
                AssertMatrix(expected, actual);
            }
        }

        // Two bones in a line: the root at the origin and a child 10 up, with bone matrices set the
        // way ModelLoader sets them (UpdateTransform: translation and its inverse).
        private static MeshData TwoBoneModel()
        {
            MeshData model = new MeshData(50001);
            model.Translations = new Vector3[] { Vector3.Zero, new Vector3(0f, 10f, 0f) };
            model.Transforms = new Matrix4[2];
            model.SetBoneMatrices(new Matrix4[2]);
            // Bones are updated once each in index order, root first.
            model.UpdateTransform(0);
            model.UpdateTransform(1);
            return model;
        }

        // Frame 0 is the rest pose; in frame 1 the root is turned 90 degrees about Y.
        private static Animation RootTurn(int id)
        {
            Animation clip = new Animation(id);
            // Bones are keyed by their model index, so key 1 is the bone with translation
            // (0,10,0).
            clip.Bones.Add(0, new Animation.AnimationBone(0, 2));
            clip.Bones.Add(1, new Animation.AnimationBone(1, 2));
            // Without this link bone 1 would not inherit the root's turn and would stay at rest in
            // frame 1.
            clip.Bones[1].Parent = clip.Bones[0];
            // Indexed [bone, frame]; every entry starts as identity so only [0,1] carries a turn.
            clip.BoneRotations = new Quaternion[2, 2];
            for (int bone = 0; bone < 2; bone++)
                for (int frame = 0; frame < 2; frame++)
                    clip.BoneRotations[bone, frame] = Quaternion.Identity;
            // A quarter turn about +Y takes +X to -Z, so (1,0,0) becomes (0,0,-1).
            clip.BoneRotations[0, 1] = Quaternion.FromAxisAngle(Vector3.UnitY, MathHelper.PiOver2);
            return clip;
        }

        [Fact]
        public void BoneMatricesKeepTheRestPoseAndCarryChildrenWithTheirParent()
        {
            // Gives the bone computation a fresh KeyVisibility so entries from other tests don't
            // carry into these calls.
            ResourceCache.KeyVisibility = new Dictionary<long, bool>();
            MeshData model = TwoBoneModel();
            Animation clip = RootTurn(7);
            Matrix4[] rest;
            // In frame 0 every rotation is identity, and translation times its inverse cancels, so
            // both bones give identity although bone 1 sits 10 up.
            MeshRenderer.ComputeBoneMatrices(3, model, clip, 0, out rest, false);
            AssertMatrix(Matrix4.Identity, rest[0]);
            AssertMatrix(Matrix4.Identity, rest[1]);

            Matrix4[] turned;
            MeshRenderer.ComputeBoneMatrices(3, model, clip, 1, out turned, false);
            // A vertex on the child bone swings round with the root: (1,10,0) goes to (0,10,-1).
            AssertVector(new Vector3(0f, 10f, -1f), Vector3.Transform(new Vector3(1f, 10f, 0f), turned[1]));
            // The child only inherits the root's turn about the origin, so its matrix equals the
            // root's.
            AssertMatrix(turned[0], turned[1]);

            // A frame already computed is not computed again unless it is the last part's.
            Matrix4[] again;
            // The same id, clip and frame asked again yields null when the last argument is false;
            // true forces a new result.
            MeshRenderer.ComputeBoneMatrices(3, model, clip, 1, out again, false);
            Assert.Null(again);
            MeshRenderer.ComputeBoneMatrices(3, model, clip, 1, out again, true);
            Assert.NotNull(again);
        }

        [Fact]
        public void SlerpFramesOfTheRootJointBlendItsTurn()
        {
            Matrix4[] blend;
            // Only the root entry, index 0, is checked; the expected 45 degree turn sends +X to
            // (cos 45, 0, -sin 45).
            MeshRenderer.ComputeSlerpFrames(TwoBoneModel(), RootTurn(8), 1, 0, 2, out blend);
            // Halfway through the 90 degree turn about Y, +X points to (0.707,0,-0.707).
            AssertVector(new Vector3(0.7071f, 0f, -0.7071f), Vector3.Transform(Vector3.UnitX, blend[0]));
        }

        [Fact]
        public void AlternateCharMappingFillsTheSecondaryMap()
        {
            // PageIndex is static and shared, so it is saved here and restored in finally even
            // when an assert fails.
            Dictionary<int, int> savedPages = ResourceCache.PageIndex;
            try
            {
                ResourceCache.PageIndex = new Dictionary<int, int> { { 59998, 7 } };
                TextureAtlas atlas = new TextureAtlas();
                // The plain mapping is added first, then the alternate one, which must copy the
                // page value 7 from PageIndex into CharMapSecondary.
                atlas.AddCharMapping(59998);
                atlas.AddCharMappingAlt(59998);
                Assert.Equal(7, atlas.CharMapSecondary[59998]);
            }
            finally
            {
                ResourceCache.PageIndex = savedPages;
            }
        }

        [Fact]
        public void TrigTablesFollowTheViewScaleAndWrapAngles()
        {
            // The scale is restored and the tables refilled in finally, so later tests see tables
            // built for the original scale.
            float savedScale = AppContext.Map.Scale;
            try
            {
                // A 900-high view is 1.5 base (600-high) pixels to the pixel; AlreLia.ResizeViewport
                // has the map take the size, then refills the tables.
                AppContext.Map.Scale = 1.5f;
                Display.Trig.RefreshScale();
                // Weights[48] is 48 * 1.5 = 72; Buckets[1] is 1 rather than 2, so buckets drop the
                // fraction of 1.5 instead of rounding it up.
                Assert.Equal(72f, Display.Trig.Weights[48], 3);
                Assert.Equal(72, Display.Trig.Buckets[48]);
                Assert.Equal(1, Display.Trig.Buckets[1]);
            }
            finally
            {
                AppContext.Map.Scale = savedScale;
                Display.Trig.RefreshScale();
            }
            // Sin and Cos take degrees and wrap: -90 gives -1, and 420 wraps to 60, giving 0.5.
            // These run after the scale is restored, showing the angles don't depend on it.
            Assert.Equal(-1f, Display.Trig.Sin(-90), 4);
            Assert.Equal(0.5f, Display.Trig.Cos(420), 4);
        }

        [Fact]
        public void CameraVolumeIsTheTurnedScaledBoxAndRescales()
        {
            MeshData mesh = new MeshData(50002);
            // These two points give the bounding box from (-1,0,-2) to (1,4,2).
            mesh.Positions = new Vector3[] { new Vector3(-1f, 0f, -2f), new Vector3(1f, 4f, 2f) };
            SpatialState placement = new SpatialState();
            placement.Position = new Vector3(100f, 0f, 50f);
            // Velocity serves here as the turn in degrees: 90 about Y.
            placement.Velocity = new Vector3(0f, 90f, 0f);
            placement.Scale = new Vector3(2f, 2f, 2f);

            GeometryUtil.Camera volume = GeometryUtil.Camera.Create(mesh, placement);
            // Corner 0 is (min X, min Y, min Z) = (-1,0,-2): doubled to (-2,0,-4) and turned 90
            // degrees about Y to (-4,0,2), then moved.
            AssertVector(new Vector3(96f, 0f, 52f), volume.Corners[0]);
            // Corner 6 is the opposite corner (1,4,2): doubled to (2,8,4), turned to (4,8,-2),
            // then moved to (104,8,48).
            AssertVector(new Vector3(104f, 8f, 48f), volume.Corners[6]);

            // The factor multiplies the existing offsets from the position: (-4,0,2) halves to
            // (-2,0,1), giving (98,0,51). Had it replaced the scale of 2, the offset would have
            // been (-1,0,0.5).
            volume.SetScale(0.5f);
            AssertVector(new Vector3(98f, 0f, 51f), volume.Corners[0]);
        }

        [Fact]
        public void ExtractRegionFlipsAndMirrorsByTransform()
        {
            // A 2x2 RGBA image whose red channel numbers the pixels 1..4, row by row.
            byte[] image = new byte[16];
            // Only the red byte of each pixel is set, at offset pixel * 4; the other channels stay
            // zero.
            for (int pixel = 0; pixel < 4; pixel++)
                image[pixel * 4] = (byte)(pixel + 1);

            // Reads a 2x2 region at 0,0 from an image 2 wide. The flip swaps the rows, so 1 2 / 3
            // 4 becomes 3 4 / 1 2, and every fourth byte gives each output pixel's red.
            byte[] flipped = TextureAtlas.ExtractRegion(image, 2, 0, 0, 2, 2, TextureAtlas.SpriteTransform.FlipVertical, false);
            Assert.Equal(new byte[] { 3, 4, 1, 2 }, new byte[] { flipped[0], flipped[4], flipped[8], flipped[12] });
            byte[] mirrored = TextureAtlas.ExtractRegion(image, 2, 0, 0, 2, 2, TextureAtlas.SpriteTransform.MirrorHorizontal, false);
            Assert.Equal(new byte[] { 2, 1, 4, 3 }, new byte[] { mirrored[0], mirrored[4], mirrored[8], mirrored[12] });
            // The 1x1 region at (1,1) picks the bottom-right pixel, number 4, so rows advance by
            // the image width times 4 bytes.
            byte[] copied = TextureAtlas.ExtractRegion(image, 2, 1, 1, 1, 1, TextureAtlas.SpriteTransform.None, false);
            Assert.Equal(4, copied[0]);
        }

        // ---- GL ----

        private sealed class GlWindow : IDisposable
        {
            /// <summary>
            /// The field initializers run before the constructor, so the window exists and the
            /// saved values are read before the constructor replaces the statics.
            /// </summary>
            private readonly GameWindow window = new GameWindow(64, 64);
            private readonly Dictionary<int, int> savedPages = ResourceCache.PageIndex;
            private readonly int savedSelected = AppContext.BoundTextureId;

            public GlWindow()
            {
                window.MakeCurrent();
                ResourceCache.PageIndex = new Dictionary<int, int>();
                // GL texture names are never negative, so -1 matches no texture that GenTextures
                // hands out.
                AppContext.BoundTextureId = -1;
            }

            public void Dispose()
            {
                // The statics are restored before the window and its context are disposed.
                ResourceCache.PageIndex = savedPages;
                AppContext.BoundTextureId = savedSelected;
                window.Dispose();
            }
        }

        /// <summary>
        /// Creates a 1x1 RGBA texture of one colour with its filters set before the upload, and
        /// returns its GL name. The texture is left bound, which callers that read the binding
        /// afterwards must allow for.
        /// </summary>
        private static int SolidTexture(byte r, byte g, byte b, byte a)
        {
            int texture;
            GL.GenTextures(1, out texture);
            GL.BindTexture(TextureTarget.Texture2D, texture);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, 9728);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, 9728);
            GL.TexImage2D<byte>(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, 1, 1, 0, OpenTK.Graphics.OpenGL.PixelFormat.Rgba, PixelType.UnsignedByte, new byte[] { r, g, b, a });
            return texture;
        }

        private static int BoundTexture()
        {
            int bound;
            GL.GetInteger(GetPName.TextureBinding2D, out bound);
            return bound;
        }

        [Fact]
        public void BindTextureBindsAgainAfterADirectBind()
        {
            using (new GlWindow())
            {
                int icon = SolidTexture(255, 0, 0, 255);
                int text = SolidTexture(0, 255, 0, 255);
                ResourceCache.PageIndex[60500] = icon;
                // The text texture was created last and is still bound, so this first assert shows
                // BindTexture really bound icon.
                RenderState.BindTexture(60500, false);
                Assert.Equal(icon, BoundTexture());
                // Text drawing binds its own textures with GL.BindTexture.
                GL.BindTexture(TextureTarget.Texture2D, text);
                // After a direct GL bind, the same id must bind icon again, so BindTexture can't
                // skip the call just because 60500 was the last id it bound.
                RenderState.BindTexture(60500, false);
                Assert.Equal(icon, BoundTexture());
            }
        }

        // The scene of `state` captured at width x height, with the water textured red, the
        // preview backdrop clear and a bare HUD and equipment bar. The chat bar
        // (OverlayRenderer.DrawChatBar) loads its textures and its clock format through hidden
        // strings, so shadows are turned off and it draws nothing.
        private static Bitmap Capture(ViewerState state, int width, int height)
        {
            // The panel entries are copied because the live dictionary is cleared and refilled in
            // finally.
            Dictionary<PanelId, DialogScreen> savedPanels = new Dictionary<PanelId, DialogScreen>(AppContext.Panels);
            ViewerSettings savedState = AppContext.GetInstance().GetState();
            // Display keeps its singleton in a private static field named instance; reflection
            // swaps in a display built without its constructor and holding only the atlas.
            FieldInfo displayField = typeof(Display).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static);
            object savedDisplay = displayField.GetValue(null);
            AppContext.WorldMap savedMap = AppContext.Map;
            try
            {
                using (new GlWindow())
                {
                    ResourceCache.PageIndex[59998] = SolidTexture(255, 0, 0, 255);
                    TextureAtlas atlas = new TextureAtlas();
                    // The default slot is a fully transparent black texture.
                    atlas.TextureIds[TextureAtlas.TextureSlot.Default] = SolidTexture(0, 0, 0, 0);
                    Display display = (Display)FormatterServices.GetUninitializedObject(typeof(Display));
                    typeof(Display).GetField("textureAtlas", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(display, atlas);
                    displayField.SetValue(null, display);
                    // Settings made without a constructor, so every field has its default value.
                    AppContext.GetInstance().SetState((ViewerSettings)FormatterServices.GetUninitializedObject(typeof(ViewerSettings)));
                    AppContext.Panels[PanelId.Hud] = new DialogScreen(PanelId.Hud, new Size(64, 64), MessageBoxButtons.OK, DockMode.Hidden);
                    AppContext.Panels[PanelId.Equipment] = new DialogScreen(PanelId.Equipment, new Size(64, 64), MessageBoxButtons.OK, DockMode.Hidden);
                    AppContext.Map = new AppContext.WorldMap();
                    AppContext.Map.SetViewSize(width, height);
                    state.SetUseShadows(false);
                    // The window is disposed when the using block ends, and finally restores the
                    // statics after that.
                    return new ShaderViewport().CaptureFramebuffer(width, height, null, state);
                }
            }
            finally
            {
                // The same dictionary object is cleared and refilled with the saved entries
                // instead of being replaced.
                AppContext.Panels.Clear();
                foreach (KeyValuePair<PanelId, DialogScreen> entry in savedPanels)
                    AppContext.Panels.Add(entry.Key, entry.Value);
                AppContext.GetInstance().SetState(savedState);
                displayField.SetValue(null, savedDisplay);
                AppContext.Map = savedMap;
            }
        }

        [Fact]
        public void CaptureFramebufferHoldsTheDrawnScene()
        {
            using (Bitmap shot = Capture(new ViewerState(), 64, 64))
            {
                int reddest = 0;
                for (int x = 0; x < 64; x++)
                    for (int y = 0; y < 64; y++)
                    {
                        Color c = shot.GetPixel(x, y);
                        // A red-minus-green score picks out the red water texture; white or grey
                        // pixels score near zero.
                        reddest = Math.Max(reddest, c.R - c.G);
                    }
                Assert.True(reddest > 60, "no water in the capture: " + reddest);
            }
        }

        // Pixels of the title's Highlight colour in the rows around the middle of a 240 x 600 view.
        private static int TitlePixels(ViewerState state)
        {
            // Rows 270 to 329 are the 60 rows around the middle of the 600-high view. A pixel
            // counts if it is strongly red and green with little blue.
            int count = 0;
            using (Bitmap shot = Capture(state, 240, 600))
                for (int x = 0; x < 240; x++)
                    for (int y = 270; y < 330; y++)
                    {
                        Color c = shot.GetPixel(x, y);
                        if (c.R > 200 && c.G > 150 && c.B < 150) count++;
                    }
            return count;
        }

        [Fact]
        public void TheCommandLineTitleShowsOverTheSceneForFiveSeconds()
        {
            // As InputBox_KeyDown leaves it when a line is entered.
            ViewerState state = new ViewerState();
            state.TitleText = "HHHH";
            state.SetLastUpdateTime(DateTime.Now);
            Assert.True(TitlePixels(state) > 0);

            // Six seconds ago is past the five-second window, so no title pixels may remain.
            state.SetLastUpdateTime(DateTime.Now.AddSeconds(-6));
            Assert.Equal(0, TitlePixels(state));
        }
    }
}
