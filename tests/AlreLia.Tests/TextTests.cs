using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Fendavio;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using Xunit;

namespace AlreLia.Tests
{
    // TextEditor measures its characters into the host's display-list table on every edit, so the
    // tests give AppContext a ViewerState host. Edits go through the text box, whose TextChanged
    // handler turns them into Content and style runs; measuring needs no GL context. Only the
    // placement test draws, into its own hidden GameWindow.
    [Collection("Session")]
    public class TextTests : IDisposable
    {
        private readonly ViewerState savedHost = AppContext.GetInstance().GetHost();
        private readonly float savedScale = AppContext.Map.Scale;
        private readonly TextEditor editor;

        public TextTests()
        {
            AppContext.GetInstance().SetHost(new ViewerState());
            AppContext.Map.Scale = 1f;
            editor = new TextEditor("name", string.Empty, new Rectangle(0, 0, 200, 20), 0, false, null);
            editor.LeftInset = 0;
        }

        public void Dispose()
        {
            editor.GetTextBox().Dispose();
            AppContext.GetInstance().SetHost(savedHost);
            AppContext.Map.Scale = savedScale;
        }

        // (Start, StyleIndex) of each style run, read from the editor's private run list.
        private List<int[]> Runs()
        {
            List<int[]> runs = new List<int[]>();
            IList list = (IList)typeof(TextEditor).GetField("styleRuns", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor);
            foreach (object run in list)
                runs.Add(new int[] { (int)run.GetType().GetField("Start").GetValue(run), (int)run.GetType().GetField("StyleIndex").GetValue(run) });
            return runs;
        }

        private void Replace(int start, int length, string text)
        {
            TextBox box = editor.GetTextBox();
            box.Select(start, length);
            box.SelectedText = text;
        }

        [Fact]
        public void TagMarkersAreStrippedIntoStyleRuns()
        {
            editor.GetTextBox().Text = "ab[1]cd[2]e";

            Assert.Equal("abcde", editor.Content);
            Assert.Equal("abcde", editor.GetTextBox().Text);
            List<int[]> runs = Runs();
            Assert.Equal(2, runs.Count);
            Assert.Equal(new[] { 2, 1 }, runs[0]);
            Assert.Equal(new[] { 4, 2 }, runs[1]);
        }

        [Fact]
        public void InsertAndDeleteMoveTheStyleRunsWithTheText()
        {
            editor.GetTextBox().Text = "ab[3]cd";
            Assert.Equal(2, Runs()[0][0]);

            // Text typed at the start of a run takes the style before it.
            Replace(2, 0, "XY");
            Assert.Equal("abXYcd", editor.Content);
            Assert.Equal(4, Runs()[0][0]);

            Replace(0, 1, string.Empty);
            Assert.Equal("bXYcd", editor.Content);
            Assert.Equal(3, Runs()[0][0]);

            // A selection deleted with a key press: the run that started inside it now starts
            // where the deleted text was.
            editor.GetTextBox().Select(0, 4);
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(editor.GetTextBox(), new object[] { new KeyEventArgs(Keys.Delete) });
            editor.GetTextBox().SelectedText = string.Empty;
            Assert.Equal("d", editor.Content);
            Assert.Equal(0, Runs()[0][0]);
        }

        [Fact]
        public void MeasuredWidthsGiveEachCharacterItsGlyphAdvance()
        {
            editor.GetTextBox().Text = "iWi";

            Hashtable table = AppContext.GetInstance().GetHost().displayLists;
            Utl.TextBuilder builder = new Utl.TextBuilder();
            string prefix = builder.GetFontName() + ((int)builder.GetFontSize()).ToString();
            int i = ((Utl.DisplayListInfo)table[prefix + "i"]).GetWidth(), w = ((Utl.DisplayListInfo)table[prefix + "W"]).GetWidth();
            Assert.True(w > i);
            // The first and last characters get one extra pixel.
            Assert.Equal(new[] { i + 1, w, i + 1 }, new[] { editor.CharWidths[0], editor.CharWidths[1], editor.CharWidths[2] });
            Assert.Equal(2 * i + w + 3 * builder.GetMargin(), Utl.DrawDisplayListText("iWi", builder, table, true));
        }

        [Fact]
        public void ClickAndDragPlaceTheCaretAtTheNearestCharacterEdge()
        {
            editor.GetTextBox().Text = "abcd";
            for (int i = 0; i < editor.CharWidths.Length; i++) editor.CharWidths[i] = 10;

            editor.OnMouseDown(MouseButtons.Left, new Point(4, 5));
            Assert.Equal(0, editor.GetTextBox().SelectionStart);
            editor.OnMouseDown(MouseButtons.Left, new Point(16, 5));
            Assert.Equal(2, editor.GetTextBox().SelectionStart);

            // Dragging left from the edge after "abc" to the start selects "abc".
            editor.OnEnter();
            editor.OnMouseDown(MouseButtons.Left, new Point(26, 5));
            editor.OnMouseMove(MouseButtons.Left, new Point(4, 5));
            Assert.Equal(0, editor.GetTextBox().SelectionStart);
            Assert.Equal(3, editor.GetTextBox().SelectionLength);
        }

        [Fact]
        public void BlocksStackLinesAndWrapAtTheViewportWidth()
        {
            Utl.TextBuilder builder = new Utl.TextBuilder();
            builder.LineSize = 3;
            Size one = Utl.MeasureText("word", builder), two = Utl.MeasureText("word\nword", builder);
            Assert.Equal(one.Width, two.Width);
            Assert.Equal(2 * one.Height - 2 + 3, two.Height);

            // A viewport of three words' width wraps six words onto two lines.
            builder.SetScaleX(2f / (one.Width * 3 + 2 * Utl.MeasureText(" ", builder).Width));
            builder.SetWordWrap(true);
            Size wrapped = Utl.MeasureText("word word word word word word", builder);
            Assert.Equal(two.Height, wrapped.Height);
        }
        // Columns and rows (GL rows count from the bottom) that DrawText lit in a 128 x 64 window
        // whose centre is Position (0, 0).
        private static int[] LitSpan(Utl.TextBuilder builder, Dictionary<string, Utl.TextureInfo> cache)
        {
            GL.Clear(ClearBufferMask.ColorBufferBit);
            Utl.DrawText("HHHH", builder, cache);
            byte[] pixels = new byte[128 * 64 * 4];
            GL.ReadPixels(0, 0, 128, 64, OpenTK.Graphics.OpenGL.PixelFormat.Rgba, PixelType.UnsignedByte, pixels);
            int[] span = { 128, -1, 64, -1 };
            for (int y = 0; y < 64; y++)
                for (int x = 0; x < 128; x++)
                    if (pixels[(y * 128 + x) * 4] > 128)
                    {
                        span[0] = Math.Min(span[0], x); span[1] = Math.Max(span[1], x);
                        span[2] = Math.Min(span[2], y); span[3] = Math.Max(span[3], y);
                    }
            return span;
        }

        [Fact]
        public void DrawnTextIsPlacedByAlignmentAndDrop()
        {
            using (GameWindow window = new GameWindow(128, 64))
            {
                window.MakeCurrent();
                GL.Viewport(0, 0, 128, 64);
                GL.ClearColor(0f, 0f, 0f, 1f);
                GL.Enable(EnableCap.Blend);
                GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
                Dictionary<string, Utl.TextureInfo> cache = new Dictionary<string, Utl.TextureInfo>();
                Utl.TextBuilder builder = new Utl.TextBuilder();
                builder.SetScaleX(2f / 128);
                builder.SetScaleY(2f / 64);
                builder.SetFontSize(12f);

                int[] left = LitSpan(builder, cache);
                Assert.True(left[0] >= 64 && left[3] < 32);
                builder.SetAlignment(Utl.TextAlignment.Center);
                int[] center = LitSpan(builder, cache);
                Assert.True(Math.Abs(center[0] + center[1] - 128) <= 2);
                builder.SetAlignment(Utl.TextAlignment.Right);
                Assert.True(LitSpan(builder, cache)[1] < 64);
                builder.SetDrop(Utl.DropResult.Above);
                Assert.True(LitSpan(builder, cache)[2] >= 32);
                // Alignment and drop only move the quad: one texture serves every draw.
                Assert.Single(cache);
            }
        }

        [Fact]
        public void TextPastThe256thCharacterIsMeasuredAndDrawn()
        {
            editor.GetTextBox().Text = "[1]" + new string('i', 299);
            // A failed measure would keep the marker in Content and drop the run.
            Assert.Equal(299, editor.Content.Length);
            Assert.Single(Runs());
            editor.Owner = new DialogScreen(PanelId.Help, new Size(200, 20), MessageBoxButtons.AbortRetryIgnore, DockMode.Floating);
            editor.OnUpdate();

            editor.GetTextBox().SelectionStart = 299;
            using (GameWindow window = new GameWindow(64, 64))
            {
                window.MakeCurrent();
                editor.Draw(2f / 64, 2f / 64);
            }
        }
    }
}
