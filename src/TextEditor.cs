/*
 * Implements a single-line styled text field drawn with OpenGL, whose editing is handed to a
 * WinForms ImeTextBox moved to (5000,5000) that takes keys, IME input and focus. On each text
 * change, bracketed digit markers are stripped from the box's text into style runs, and Content is
 * rebuilt as the plain text. OnUpdate and each edit refresh the per-character pixel widths in
 * CharWidths. Draw uses those widths to place the selection highlight and blinking caret, then
 * draws Content in segments split at the style runs, each in its own color. Mouse handlers turn an
 * x position back into a character index by walking the same widths.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using System.Drawing;
using Fendavio;

public sealed partial class TextEditor : UiElement
{
    /// <summary>
    /// Source of all keyboard and IME input; its Text may still hold markers, while Content holds
    /// the text that is measured and drawn.
    /// </summary>
    Utl.ImeTextBox textBox;
    bool optionFlag;
    private Utl.TextBuilder textBuilder = new Utl.TextBuilder();
    
    /// <summary>
    /// Plain text with markers removed; during IME composition it also holds the uncommitted
    /// composition spliced in at the caret.
    /// </summary>
    public string Content = string.Empty;
    public int LeftPadding;
    public int LeftInset = 5;
    public int BottomInset = 5;

    /// <summary>
    /// Pixel width of each character of Content by position, plus one slot for the trailing space
    /// that MeasureCharacters adds, which gives the caret a width at the end of the text.
    /// </summary>
    public int[] CharWidths = new int[256];

    public DialogScreen Owner;
    /// <summary>
    /// Runs must stay in ascending Start order, because Draw cuts Content from the last run
    /// backwards and Substring throws on a negative length.
    /// </summary>
    private StyleRunList styleRuns = new StyleRunList(96);

    /// <summary>
    /// Snapshot of the box's selection taken on KeyDown, before the edit lands, so
    /// TextBoxTextChanged can tell which range was replaced.
    /// </summary>
    int selectionStart, selectionLength;
    string imeText = string.Empty;
    /// <summary>
    /// suppressTextChanged swallows the one TextChanged event the handler raises when it writes the
    /// stripped text back. dragAnchor is the character index where a mouse drag began.
    /// </summary>
    bool suppressTextChanged; int dragAnchor;

    public TextEditor(string name, string text, Rectangle area, int padding, bool flag, DialogScreen dialog)
        : base(name, area)
    {
        Owner = dialog;
        textBox = new Utl.ImeTextBox(this);
        Content = text;
        LeftPadding = padding;
        optionFlag = flag;
        textBox.Location = new Point(5000, 5000);
        textBox.TextChanged += new EventHandler(TextBoxTextChanged);
        textBox.Leave += new EventHandler(TextBoxLeave);
        textBox.AddCompositionChangedHandler(new Utl.ImeTextBox.CompositionEventHandler(TextBoxImeComposition));
        // KeyDown fires before the key changes the text, so the stored selection is the one the
        // keystroke replaces.
        textBox.KeyDown += new KeyEventHandler(StoreSelection);

        textBuilder.SetColor(new Vector4(1, 1, 1, 1));
        textBuilder.LineSize = 0;
        textBuilder.SetDrop(Utl.DropResult.Shadow);
    }
    public Utl.ImeTextBox GetTextBox() { return textBox; }
    public void SetText(string text)
    {
        // Content and runs are cleared first, so when the assignment raises TextChanged the whole
        // new string counts as inserted and its markers are parsed from scratch.
        Content = string.Empty;
        styleRuns.Clear();
        textBox.Text = text;
    }
    void StoreSelection(object sender, KeyEventArgs e)
    {
        selectionStart = textBox.SelectionStart;
        selectionLength = textBox.SelectionLength;
    }
    void StoreSelection(object sender, MouseEventArgs e)
    {
        selectionStart = textBox.SelectionStart;
        selectionLength = textBox.SelectionLength;
    }
    void TextBoxLeave(object sender, EventArgs e)
    {
        OnLeave();
    }
    void TextBoxImeComposition(object sender, Utl.ImeTextBox.ImeCompositionEventArgs e)
    {
        imeText = e.GetComposition();
        // Splices the composition in at the caret without touching the box. For box text "ab",
        // caret 1 and composition "x", Content becomes "axb".
        Content = textBox.Text.Substring(0, textBox.SelectionStart) + e.GetComposition() + textBox.Text.Substring(textBox.SelectionStart);
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        // Font size is 9 times the map scale, truncated, so a scale of 1.5 gives 13, and the
        // widths are measured again at that size every update.
        textBuilder.SetFontSize((int)(9 * AppContext.Map.Scale));
        textBuilder.SetScaleX(Owner.ContentNormalizeX);
        textBuilder.SetScaleY(Owner.ContentNormalizeY);
        MeasureCharacters();
    }


    void TextBoxTextChanged(object sender, EventArgs e)
    {
        try
        {
            // This event comes from the handler's own write of the stripped text below, so it is
            // consumed once and skipped.
            if (suppressTextChanged) { suppressTextChanged = false; return; }
            if (textBox.SelectionLength > 0) return;

            int removeStart = 0, removeCount = 0;
            string plain = textBox.Text;
            // Each "[d]" marker (one digit in brackets) becomes a style run and is stripped from
            // the text. Once stripped, later matches sit i*3 characters earlier, so tag i starts a
            // run at its bracket's index minus 3i. For "ab[1]cd[2]e", the runs start at 2 and 4 and
            // the text becomes "abcde".
            MatchCollection tags = Regex.Matches(plain, @"\[(\d)\]");
            StyleRun[] newRuns = new StyleRun[tags.Count];
            for (int i = 0; i < tags.Count; i++)
            {
                newRuns[i] = new StyleRun(tags[i].Index - i * 3, int.Parse(tags[i].Value.Substring(1, 1)));
                plain = plain.Remove(tags[i].Index - i * 3, 3);
            }
            string removed = Content.Length >= selectionStart + selectionLength ? Content.Substring(selectionStart, selectionLength) : string.Empty;
            if (removed == string.Empty && plain.Length < Content.Length) removed = Content.Substring(textBox.SelectionStart - tags.Count * 3, 1);
            // A stored selection that fits in Content is the removed range; otherwise a shorter
            // text means one character went, at the caret less 3 per marker. For "abcd" with the
            // caret at 2, Backspace leaves "acd" with the caret at 1, so the range is 1 for 1.
            if (selectionLength > 0 && Content.Length >= selectionStart + selectionLength) { removeStart = selectionStart; removeCount = selectionLength; }
            else if (Content.Length > plain.Length) { removeStart = textBox.SelectionStart - tags.Count * 3; removeCount = 1; }
            if (removeCount > 0) styleRuns.ShiftForRemove(removeStart, removeCount);

            // Characters added, net of the removed ones. For "abcd" with "bc" selected, typing X
            // gives "aXd": 3 - (4 - 2) = 1, inserted at caret 2 - 1 = 1.
            int inserted = plain.Length - (Content.Length - removeCount);
            int insertAt = textBox.SelectionStart - tags.Count * 3 - inserted;
            if (insertAt < 0) insertAt = 0;
            plain.Substring(insertAt, inserted);
            if (inserted > 0) styleRuns.ShiftForInsert(insertAt, inserted);

            foreach (StyleRun run in newRuns) styleRuns.AddRun(run);

            Content = plain;
            MeasureCharacters();
            // Only when markers were stripped does the box differ from plain; the caret is then
            // set to the saved position minus one when nothing was inserted, or plus the inserted
            // count.
            if (textBox.Text != plain)
            {
                suppressTextChanged = true;
                selectionStart = textBox.SelectionStart;
                textBox.Text = plain;
                textBox.SelectionStart = inserted == 0 ? selectionStart - 1 : selectionStart + inserted;
            }
        }
        catch
        {
            // Any failure while parsing drops every style run and falls back to the box's raw
            // text, markers included.
            styleRuns.Clear();
            Content = textBox.Text;
        }
    }

    void MeasureCharacters()
    {
        if (Content.Length > 0)
        {
            // Display-list keys are the font name, the truncated size and the character; the
            // trailing space gives the caret slot at the end a width.
            string prefix = textBuilder.GetFontName() + ((int)textBuilder.GetFontSize()).ToString(), measured = Content + " ";
            Utl.DrawDisplayListText(measured, textBuilder, AppContext.GetInstance().GetHost().displayLists, true);
            // The width table grows to hold every measured character, the trailing space included.
            if (CharWidths.Length < measured.Length) Array.Resize(ref CharWidths, measured.Length);
            for (int i = 0; i < measured.Length && i < CharWidths.Length; i++)
            {
                // Characters without a display-list entry keep whatever width their slot already
                // held.
                if (AppContext.GetInstance().GetHost().displayLists.ContainsKey(prefix + measured[i].ToString()))
                    CharWidths[i] = ((Utl.DisplayListInfo)AppContext.GetInstance().GetHost().displayLists[prefix + measured[i].ToString()]).GetWidth() + textBuilder.GetMargin();
            }
            // The first and last characters of Content each get one extra pixel.
            CharWidths[0]++;
            CharWidths[Content.Length - 1]++;
        }
    }

    public override void Draw(float scaleX, float scaleY, float opacity = 1f)
    {
        // Pixel positions map to clip space as -1 + x*scaleX and 1 - y*scaleY, so y grows downward
        // and y here is the text baseline.
        int x = (int)(((bounds.X + LeftPadding + LeftInset + 1) * AppContext.Map.Scale) + 0.5);
        int y = (int)(((bounds.Bottom - LeftPadding - BottomInset)) * AppContext.Map.Scale + 0.5);

        GL.Disable(EnableCap.Texture2D);
        int caretOffset = 0;
        // Sum of the widths of the characters left of the caret, reused for the highlight and the
        // caret.
        for(int i = 0; i < GetTextBox().SelectionStart; i++) caretOffset += CharWidths[i];
        if (textBox.SelectionStart != Content.Length)
        {
            int selectionWidth = 0;
            for (int i = 0; i < GetTextBox().SelectionLength; i++) selectionWidth += CharWidths[GetTextBox().SelectionStart + i];
            // The key ending in "$" holds the line height rather than a glyph, and it sets the
            // highlight's height.
            string heightKey = textBuilder.GetFontName() + ((int)textBuilder.GetFontSize()).ToString() + "$";
            if (AppContext.GetInstance().GetHost().displayLists.ContainsKey(heightKey))
            {
                int lineHeight = (int)AppContext.GetInstance().GetHost().displayLists[heightKey];
                x += caretOffset; y += 2;
                if (textBox.SelectionLength > 0)
                {
                    // A quad from the baseline up by the line height, shaded from light blue at
                    // the top to dark blue at the bottom, both at 0.6 alpha.
                    GL.Begin(BeginMode.Quads);
                    GL.Color4(0.53125, 0.73046875, 0.9296875, 0.6);
                    GL.Vertex2(-1 + ((x - 0.5) * scaleX), 1 - ((y - lineHeight) * scaleY));
                    GL.Vertex2(-1 + ((x + selectionWidth - 0.5) * scaleX), 1 - ((y - lineHeight) * scaleY));
                    GL.Color4(0, 0.06640625, 0.1328125, 0.6);
                    GL.Vertex2(-1 + ((x + selectionWidth - 0.5) * scaleX), 1 - (y * scaleY));
                    GL.Vertex2(-1 + ((x - 0.5) * scaleX), 1 - (y * scaleY));
                    GL.End();
                }
                x -= caretOffset; y -= 2;
            }
        }
        textBuilder.Position = new Vector3(-1 + x * scaleX, 1 - y * scaleY, 0);

        // Runs split Content into Count + 1 pieces, the first drawn with style 0. For "abcde" with
        // runs at 2 and 4 the pieces are "ab", "cd" and "e".
        string[] segments = new string[styleRuns.Count + 1];
        int end = Content.Length;
        for (int i = styleRuns.Count - 1; i >= 0; i--)
        {
            segments[i + 1] = Content.Substring(styleRuns[i].Start, end - styleRuns[i].Start);
            end = styleRuns[i].Start;
        }
        segments[0] = Content.Substring(0, end);

        if (textBox.Focused)
        {
            // The caret shows only in the second half of each wall-clock second, which makes it
            // blink once per second.
            if (DateTime.Now.Millisecond >= 500)
            {
                // The caret is an underline as wide as the character at the caret: black lines
                // above and below, a black line one pixel longer at each end, then a white line
                // over its middle.
                x = (int)(((bounds.X + LeftPadding + LeftInset)) * AppContext.Map.Scale + 0.5) + caretOffset; y += 4;
                GL.Begin(BeginMode.Lines);
                GL.Color4(0f, 0f, 0f, 1f);
                GL.Vertex2((-1) + ((x) + 0.5) * scaleX, 1 - ((y) - 1.5) * scaleY);
                GL.Vertex2((-1) + ((x) + CharWidths[GetTextBox().SelectionStart] + 0.5) * scaleX, 1 - ((y) - 1.5) * scaleY);
                GL.Vertex2((-1) + ((x) + 0.5) * scaleX, 1 - ((y) + 0.5) * scaleY);
                GL.Vertex2((-1) + ((x) + CharWidths[GetTextBox().SelectionStart] + 0.5) * scaleX, 1 - ((y) + 0.5) * scaleY);

                GL.Vertex2((-1) + ((x) - 0.5) * scaleX, 1 - ((y) - 0.5) * scaleY);
                GL.Vertex2((-1) + ((x) + CharWidths[GetTextBox().SelectionStart] + 1.5) * scaleX, 1 - ((y) - 0.5) * scaleY);
                GL.Color4(1f, 1f, 1f, 1f);
                GL.Vertex2((-1) + ((x) + 0.5) * scaleX, 1 - ((y) - 0.5) * scaleY);
                GL.Vertex2((-1) + ((x) + CharWidths[GetTextBox().SelectionStart] + 0.5) * scaleX, 1 - ((y) - 0.5) * scaleY);
                GL.End();
            }
        }

        int advance = 0, style = 0;
        for (int i = 0; i < segments.Length; i++)
        {
            if (segments[i] == string.Empty) continue;
            // Segment i > 0 takes the style of run i - 1; empty segments are skipped and leave the
            // previous style in place.
            if (i > 0) style = styleRuns[i - 1].StyleIndex;
            // Each segment starts where the previous one ended; DrawDisplayListText returns the width
            // it drew.
            textBuilder.Position.X += advance * scaleX;
            textBuilder.SetColor(ChatMessage.TextColors[style]);
            advance = Utl.DrawDisplayListText(segments[i], textBuilder, AppContext.GetInstance().GetHost().displayLists, false);
        }
        // Color and texturing go back to the state this method found them in.
        GL.Color4(1f, 1f, 1f, 1f);
        GL.Enable(EnableCap.Texture2D);
    }

    public override void OnMouseDown(MouseButtons button, System.Drawing.Point location)
    {
        textBox.SelectionLength = 0;
        if (Content != string.Empty && location.X >= LeftPadding + LeftInset)
        {
            // The click x, past the padding and inset, is scaled to pixels and walked across the
            // widths, the first character counting half. For widths 10, 8, 8 a target of 12 gives
            // index 1 and a target of 4 gives 0.
            int target = (int)((location.X - (LeftPadding + LeftInset)) * AppContext.Map.Scale);
            int width = 0;
            int index = 0;
            // Because the loop may run to index Content.Length, the caret can land after the last
            // character.
            for (; target >= width && index <= Content.Length; index++) width += (index == 0 ? CharWidths[0] / 2 : CharWidths[index]);
            textBox.SelectionStart = index - 1;
            // Remembered as the fixed end of any drag that follows.
            dragAnchor = index - 1;
        }
    }

    public override void OnMouseMove(MouseButtons button, System.Drawing.Point location)
    {
        if (!IsHovered()) return;
        if ((button & MouseButtons.Left) == MouseButtons.Left && Content != string.Empty && location.X >= LeftPadding + LeftInset)
        {
            int target = (int)((location.X - (LeftPadding + LeftInset)) * AppContext.Map.Scale);
            int width = 0;
            int index = 0;
            for (; target >= width && index <= Content.Length; index++) width += (index == 0 ? CharWidths[0] / 2 : CharWidths[index]);
            // A negative length means the drag went left of the anchor, so the selection runs from
            // the pointer to the anchor.
            int length = index - 1 - dragAnchor;
            if (length < 0)
            {
                textBox.SelectionStart = index - 1; textBox.SelectionLength = -length;
            }
            else { textBox.SelectionStart = dragAnchor; textBox.SelectionLength = length; }
        }
    }

    public override void OnMouseUp(MouseButtons button)
    {
        base.OnMouseUp(button);
        // The anchor resets to 0, so a drag must start with OnMouseDown to anchor correctly.
        dragAnchor = 0;
    }

    public override void OnEnter()
    {
        // Focus moves to the text box so keystrokes and IME input reach it.
        textBox.Focus();
        base.OnEnter();
    }

    public override void OnLeave()
    {
        base.OnLeave();

        // Content is copied from the text box between the SuspendIme and ResumeIme calls on leave,
        // which throws away any IME composition text that was merged in.
        textBox.SuspendIme();
        Content = textBox.Text;
        textBox.ResumeIme();
    }
    /// <summary>
    /// Start is an index into Content where the style begins; StyleIndex is the single marker
    /// digit, 0 to 9, used to index ChatMessage.TextColors.
    /// </summary>
    sealed class StyleRun
    {
        public int Start, StyleIndex;
        public StyleRun(int start, int styleIndex) { Start = start; StyleIndex = styleIndex; }
    }
    sealed partial class StyleRunList : List<StyleRun>
    {
        /// <summary>
        /// An initial capacity of 96 runs; Draw reads the runs by index and count.
        /// </summary>
        public StyleRunList(int capacity) : base(capacity) { }
    }
}
