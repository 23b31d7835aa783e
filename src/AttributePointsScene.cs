/*
 * Lets the player spread a fixed pool of 567 points over five attributes, one spinner each, and
 * shows the stats that follow. The constructor pairs each spinner with an increase button of the
 * same caption, and Increase_Click, OnMouseWheelAdjust and Spinner_ValueChanged find the right
 * spinner or stat by that caption or by bounds. Spinner_ValueChanged alone keeps the pool rule: it
 * recomputes every Maximum, shows or hides the buttons, sets level and points-to-next-level, and
 * writes the changed value to the session. OnInitialize loads the spinners from the session, and
 * OnRender draws the background, controls and session stats.
 */
using Fendavio;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using System;
using System.Drawing;
using System.Windows.Forms;

public sealed class AttributePointsScene : DialogScreen {
    /// <summary>
    /// The five spinners are tied, in order A to E, to the Power, Defense, Speed, Skill and Luck
    /// stats written in Spinner_ValueChanged.
    /// </summary>
    SpinnerControl ASpinner;
    SpinnerControl BSpinner;
    SpinnerControl CSpinner;
    SpinnerControl DSpinner;
    SpinnerControl ESpinner;
    /// <summary>
    /// Each increase button adds one point to the spinner with the same caption. All five are shown
    /// or hidden together, depending on whether any points are left.
    /// </summary>
    ButtonControl AIncrease, BIncrease, CIncrease, DIncrease, EIncrease;
    public ButtonControl BackButton;
    public AttributePointsScene(PanelId id, Size size, MessageBoxButtons buttons, DockMode dock)
        : base(id, size, buttons, dock) {
        // Spinners sit at x 49, about 32 units apart, and all report to Spinner_ValueChanged,
        // which tells them apart only by caption. The caption passed here must stay equal to the
        // one checked there and in Increase_Click.
        this.ASpinner = new SpinnerControl(StringDecoder.LookupString(-1118858637), string.Empty, new Rectangle(49, 280, 54, 18), 0, false, this, Spinner_ValueChanged);
        this.BSpinner = new SpinnerControl(StringDecoder.LookupString(-1118858166), string.Empty, new Rectangle(49, 312, 54, 18), 0, false, this, Spinner_ValueChanged);
        this.CSpinner = new SpinnerControl(StringDecoder.LookupString(-1118858160), string.Empty, new Rectangle(49, 345, 54, 18), 0, false, this, Spinner_ValueChanged);
        this.DSpinner = new SpinnerControl(StringDecoder.LookupString(-1118858202), string.Empty, new Rectangle(49, 377, 54, 18), 0, false, this, Spinner_ValueChanged);
        this.ESpinner = new SpinnerControl(StringDecoder.LookupString(-1118858196), string.Empty, new Rectangle(49, 410, 54, 18), 0, false, this, Spinner_ValueChanged);

        // Each increase button reuses its spinner's caption so Increase_Click can match it. The
        // same atlas region is given for Normal, Pressed and Disabled, so the button looks the
        // same in each of these states. Both the screen rectangle and the atlas row step by about
        // 33 units per attribute.
        this.AIncrease = new ButtonControl(StringDecoder.LookupString(-1118858637), string.Empty, new RectangleF(101.33779f, 271.45242f, 33f, 32f), this, Increase_Click, null);
        this.AIncrease.AddAnimatedRegion(ButtonControl.RegionLayer.Background, ButtonControl.ButtonState.Normal, TextureAtlas.TextureSlot.AttributeScreen, new RectangleF(40.5f, 600.5f, 33f, 32f), 512, 1024);
        this.AIncrease.AddAnimatedRegion(ButtonControl.RegionLayer.Background, ButtonControl.ButtonState.Pressed, TextureAtlas.TextureSlot.AttributeScreen, new RectangleF(40.5f, 600.5f, 33f, 32f), 512, 1024);
        this.AIncrease.AddAnimatedRegion(ButtonControl.RegionLayer.Background, ButtonControl.ButtonState.Disabled, TextureAtlas.TextureSlot.AttributeScreen, new RectangleF(40.5f, 600.5f, 33f, 32f), 512, 1024);

        this.BIncrease = new ButtonControl(StringDecoder.LookupString(-1118858166), string.Empty, new RectangleF(101.33779f, 304.5075f, 33f, 32f), this, Increase_Click, null);
        this.BIncrease.AddAnimatedRegion(ButtonControl.RegionLayer.Background, ButtonControl.ButtonState.Normal, TextureAtlas.TextureSlot.AttributeScreen, new RectangleF(40.5f, 633.5f, 33f, 32f), 512, 1024);
        this.BIncrease.AddAnimatedRegion(ButtonControl.RegionLayer.Background, ButtonControl.ButtonState.Pressed, TextureAtlas.TextureSlot.AttributeScreen, new RectangleF(40.5f, 633.5f, 33f, 32f), 512, 1024);
        this.BIncrease.AddAnimatedRegion(ButtonControl.RegionLayer.Background, ButtonControl.ButtonState.Disabled, TextureAtlas.TextureSlot.AttributeScreen, new RectangleF(40.5f, 633.5f, 33f, 32f), 512, 1024);

        this.CIncrease = new ButtonControl(StringDecoder.LookupString(-1118858160), string.Empty, new RectangleF(101.33779f, 337.5626f, 33f, 32f), this, Increase_Click, null);
        this.CIncrease.AddAnimatedRegion(ButtonControl.RegionLayer.Background, ButtonControl.ButtonState.Normal, TextureAtlas.TextureSlot.AttributeScreen, new RectangleF(40.5f, 666.5f, 33f, 32f), 512, 1024);
        this.CIncrease.AddAnimatedRegion(ButtonControl.RegionLayer.Background, ButtonControl.ButtonState.Pressed, TextureAtlas.TextureSlot.AttributeScreen, new RectangleF(40.5f, 666.5f, 33f, 32f), 512, 1024);
        this.CIncrease.AddAnimatedRegion(ButtonControl.RegionLayer.Background, ButtonControl.ButtonState.Disabled, TextureAtlas.TextureSlot.AttributeScreen, new RectangleF(40.5f, 666.5f, 33f, 32f), 512, 1024);

        this.DIncrease = new ButtonControl(StringDecoder.LookupString(-1118858202), string.Empty, new RectangleF(101.33779f, 370.6177f, 33f, 32f), this, Increase_Click, null);
        this.DIncrease.AddAnimatedRegion(ButtonControl.RegionLayer.Background, ButtonControl.ButtonState.Normal, TextureAtlas.TextureSlot.AttributeScreen, new RectangleF(40.5f, 699.5f, 33f, 32f), 512, 1024);
        this.DIncrease.AddAnimatedRegion(ButtonControl.RegionLayer.Background, ButtonControl.ButtonState.Pressed, TextureAtlas.TextureSlot.AttributeScreen, new RectangleF(40.5f, 699.5f, 33f, 32f), 512, 1024);
        this.DIncrease.AddAnimatedRegion(ButtonControl.RegionLayer.Background, ButtonControl.ButtonState.Disabled, TextureAtlas.TextureSlot.AttributeScreen, new RectangleF(40.5f, 699.5f, 33f, 32f), 512, 1024);

        this.EIncrease = new ButtonControl(StringDecoder.LookupString(-1118858196), string.Empty, new RectangleF(101.33779f, 403.6728f, 33f, 32f), this, Increase_Click, null);
        this.EIncrease.AddAnimatedRegion(ButtonControl.RegionLayer.Background, ButtonControl.ButtonState.Normal, TextureAtlas.TextureSlot.AttributeScreen, new RectangleF(40.5f, 732.5f, 33f, 32f), 512, 1024);
        this.EIncrease.AddAnimatedRegion(ButtonControl.RegionLayer.Background, ButtonControl.ButtonState.Pressed, TextureAtlas.TextureSlot.AttributeScreen, new RectangleF(40.5f, 732.5f, 33f, 32f), 512, 1024);
        this.EIncrease.AddAnimatedRegion(ButtonControl.RegionLayer.Background, ButtonControl.ButtonState.Disabled, TextureAtlas.TextureSlot.AttributeScreen, new RectangleF(40.5f, 732.5f, 33f, 32f), 512, 1024);
        // Only a Hover region is registered for the back button, taken from the same atlas as the
        // increase buttons.
        this.BackButton = new ButtonControl(StringDecoder.LookupString(-1118859193), string.Empty, new Rectangle(251, 450, 40, 40), this, Back_Click, null);
        this.BackButton.AddAnimatedRegion(ButtonControl.RegionLayer.Background, ButtonControl.ButtonState.Hover, TextureAtlas.TextureSlot.AttributeScreen, new Rectangle(0, 600, 40, 40), 512, 1024);
        this.Items.Add(this.BackButton);
        // One text builder is reused for every label drawn in OnRender; each draw sets its own
        // position and scale before calling DrawText.
        this.TextBuilder = new Utl.TextBuilder();
        // These alignment and drop settings hold for every label in OnRender, which changes only
        // position, scale and font size.
        this.TextBuilder.SetAlignment(Utl.TextAlignment.Right);
        this.TextBuilder.SetDrop(Utl.DropResult.Centered);
        this.Items.Add(this.ASpinner);
        this.Items.Add(this.BSpinner);
        this.Items.Add(this.CSpinner);
        this.Items.Add(this.DSpinner);
        this.Items.Add(this.ESpinner);
        this.Items.Add(this.AIncrease);
        this.Items.Add(this.BIncrease);
        this.Items.Add(this.CIncrease);
        this.Items.Add(this.DIncrease);
        this.Items.Add(this.EIncrease);

        // The spinners' valueBox controls are hosted in a separate WinForms Panel kept in
        // ContentPanel, apart from the drawn Items list.
        this.ContentPanel = new Panel();
        this.ContentPanel.Controls.Add(this.ASpinner.valueBox);
        this.ContentPanel.Controls.Add(this.BSpinner.valueBox);
        this.ContentPanel.Controls.Add(this.CSpinner.valueBox);
        this.ContentPanel.Controls.Add(this.DSpinner.valueBox);
        this.ContentPanel.Controls.Add(this.ESpinner.valueBox);
    }
    /// <summary>
    /// Raises by one the spinner whose caption matches the clicked button; a caption matching none
    /// of the five does nothing. The session is updated only through the spinner's change callback,
    /// Spinner_ValueChanged.
    /// </summary>
    void Increase_Click(ButtonControl sender) {
        string caption = sender.caption;
        if (caption == StringDecoder.LookupString(-1118858637)) this.ASpinner.valueBox.Value++;
        else if (caption == StringDecoder.LookupString(-1118858166)) this.BSpinner.valueBox.Value++;
        else if (caption == StringDecoder.LookupString(-1118858160)) this.CSpinner.valueBox.Value++;
        else if (caption == StringDecoder.LookupString(-1118858202)) this.DSpinner.valueBox.Value++;
        else if (caption == StringDecoder.LookupString(-1118858196)) this.ESpinner.valueBox.Value++;
    }
    /// <summary>
    /// The spinners are cleared and Spinner_ValueChanged(null) runs before the session values are
    /// written in, so each Maximum spans the whole pool whatever the spinners held before; with
    /// null it recomputes limits and level but writes nothing to the session. Clearing a spinner
    /// writes 0 into the session, so the session values are read first.
    /// </summary>
    public override void OnInitialize() {
        MovementController.CharacterStats stats = AppContext.GetInstance().GetSession().Stats;
        decimal power = stats.Power, defense = stats.Defense, speed = stats.Speed, skill = stats.Skill, luck = stats.Luck;
        this.ASpinner.valueBox.Value = 0; this.BSpinner.valueBox.Value = 0; this.CSpinner.valueBox.Value = 0;
        this.DSpinner.valueBox.Value = 0; this.ESpinner.valueBox.Value = 0;
        Spinner_ValueChanged(null);
        // When the session values do not fit in the pool, all five spinners fall back to 5 each,
        // 25 in total.
        try {
            // Values go in from A to E, and each one tightens the limits of the rest, so a later
            // attribute fails only because earlier ones used the pool. Example: Power 500 leaves
            // 67, so Defense 100 is out of range and the catch below takes over.
            this.ASpinner.valueBox.Value = power;
            this.BSpinner.valueBox.Value = defense;
            this.CSpinner.valueBox.Value = speed;
            this.DSpinner.valueBox.Value = skill;
            this.ESpinner.valueBox.Value = luck;
        } catch {
            this.ASpinner.valueBox.Value = new decimal(5); this.BSpinner.valueBox.Value = new decimal(5);
            this.CSpinner.valueBox.Value = new decimal(5); this.DSpinner.valueBox.Value = new decimal(5);
            this.ESpinner.valueBox.Value = new decimal(5);
        }
    }
    /// <summary>
    /// Steps the spinner under the cursor by one per wheel event, following only the sign of delta,
    /// so a delta of 240 still moves a single step. Bounds are tested from A to E and the first hit
    /// wins; a point outside all five does nothing.
    /// </summary>
    public void OnMouseWheelAdjust(Point location, int delta) {
        if (delta == 0) return;
        int scroll = delta > 0 ? 1 : -1;
        // A step past a box's limits raises ArgumentOutOfRangeException, which is dropped here, so
        // scrolling at a limit is ignored.
        try {
            if (this.ASpinner.bounds.Contains(location)) this.ASpinner.valueBox.Value += scroll;
            else if (this.BSpinner.bounds.Contains(location)) this.BSpinner.valueBox.Value += scroll;
            else if (this.CSpinner.bounds.Contains(location)) this.CSpinner.valueBox.Value += scroll;
            else if (this.DSpinner.bounds.Contains(location)) this.DSpinner.valueBox.Value += scroll;
            else if (this.ESpinner.bounds.Contains(location)) this.ESpinner.valueBox.Value += scroll;
        } catch (ArgumentOutOfRangeException) { }
    }
    /// <summary>
    /// Enforces the pool rule after any spinner change and, when sender is not null, stores that
    /// spinner's value in the matching session stat. Example: all five at 5 give sum 25, left 542,
    /// every Maximum 547, buttons visible, level 1 and 6 points to the next level.
    /// </summary>
    void Spinner_ValueChanged(SpinnerControl sender) {
        int sum = (int)(this.ASpinner.valueBox.Value + this.BSpinner.valueBox.Value + this.CSpinner.valueBox.Value + this.DSpinner.valueBox.Value + this.ESpinner.valueBox.Value);
        // The pool is 7 * 81 = 567 points; left can reach zero or go negative, which only hides
        // the buttons below.
        int left = 7 * 81 - sum;
        // Each Maximum is the spinner's own value plus what is left, so any one spinner may take
        // every remaining point, but the five together can never pass 567. All five are
        // recomputed, not only the sender, because one change moves every limit.
        this.ASpinner.valueBox.Maximum = this.ASpinner.valueBox.Value + left;
        this.BSpinner.valueBox.Maximum = this.BSpinner.valueBox.Value + left;
        this.CSpinner.valueBox.Maximum = this.CSpinner.valueBox.Value + left;
        this.DSpinner.valueBox.Maximum = this.DSpinner.valueBox.Value + left;
        this.ESpinner.valueBox.Maximum = this.ESpinner.valueBox.Value + left;
        // Once nothing is left, Value++ would exceed every Maximum, so the buttons are hidden
        // rather than left clickable.
        if (left <= 0) {
            this.AIncrease.visible = false; this.BIncrease.visible = false; this.CIncrease.visible = false; this.DIncrease.visible = false; this.EIncrease.visible = false;
        } else {
            this.AIncrease.visible = true; this.BIncrease.visible = true; this.CIncrease.visible = true; this.DIncrease.visible = true; this.EIncrease.visible = true;
        }
        // Level is 1 up to a sum of 30 and then rises by one every 3 points: 31 to 33 give 2, 34
        // to 36 give 3, and a sum of 40 gives (9 / 3) + 2 = 5.
        AppContext.GetInstance().GetSession().Stats.Level = sum > 30 ? ((sum - 31) / 3) + 2 : 1;
        // Points still needed to reach the next level: sum 31 needs 3, sum 32 needs 2, sum 33
        // needs 1, and the cycle repeats every 3. Up to a sum of 30 it is the gap to 31.
        AppContext.GetInstance().GetSession().Stats.PointsToNextLevel = sum > 30 ? 3 - ((sum - 31) % 3) : 31 - sum;
        if (sender == null) return;
        string caption = sender.caption;
        // The stat is chosen by caption, so these captions must match those given in the
        // constructor; the decimal value is cast to int before it is stored.
        if (caption == StringDecoder.LookupString(-1118858637)) AppContext.GetInstance().GetSession().Stats.Power = (int)sender.valueBox.Value;
        else if (caption == StringDecoder.LookupString(-1118858166)) AppContext.GetInstance().GetSession().Stats.Defense = (int)sender.valueBox.Value;
        else if (caption == StringDecoder.LookupString(-1118858160)) AppContext.GetInstance().GetSession().Stats.Speed = (int)sender.valueBox.Value;
        else if (caption == StringDecoder.LookupString(-1118858202)) AppContext.GetInstance().GetSession().Stats.Skill = (int)sender.valueBox.Value;
        else if (caption == StringDecoder.LookupString(-1118858196)) AppContext.GetInstance().GetSession().Stats.Luck = (int)sender.valueBox.Value;
    }
    /// <summary>
    /// Passes PanelId.AttributePoints to the main panel's ShowPanel; that call decides what happens
    /// to the current screen.
    /// </summary>
    void Back_Click(ButtonControl sender) {
        AppContext.MainPanel.ShowPanel(PanelId.AttributePoints);
    }
    /// <summary>
    /// Draws in a fixed order: background, the variant image with blending off, back button,
    /// spinners, increase buttons, then the text read from the session.
    /// </summary>
    public override void OnRender(ViewerState state, float delta) {
        RenderState.BindTexture(TextureAtlas.TextureSlot.AttributeScreen);
        GL.Viewport(this.ContentBounds);

        GL.Begin(PrimitiveType.Quads);
        // Texture coordinates are atlas pixels divided by 2048. The quad fills the whole viewport
        // with texels 2 to 1198 across and 1 to 1199 down, with the smaller v at the top edge.
        GL.TexCoord2(2 / 2048f, 1199 / 2048f); GL.Vertex2(-1, -1);
        GL.TexCoord2(1198 / 2048f, 1199 / 2048f); GL.Vertex2(1, -1);
        GL.TexCoord2(1198 / 2048f, 1 / 2048f); GL.Vertex2(1, 1);
        GL.TexCoord2(2 / 2048f, 1 / 2048f); GL.Vertex2(-1, 1);
        GL.End();

        // Blending and alpha testing are off only for the variant image and are turned back on
        // right after, so every later draw still blends.
        GL.Disable(EnableCap.Blend);
        GL.Disable(EnableCap.AlphaTest);
        // The Enhanced variant takes atlas rows 1 to 255 and any other variant rows 257 to 511,
        // both from columns 1538 to 2046. Only the source changes, not the place on screen.
        if (AppContext.GetInstance().GetSession().GetVariant() == ItemVariant.Enhanced) {
            GL.Begin(PrimitiveType.Quads);
            // Layout units become clip space as -1 + x * NormalizeX across and 1 - y * NormalizeY
            // down, so y grows downward. The image spans x 18.06 to 113.38 and y 69.12 to 164.27.
            GL.TexCoord2(1538 / 2048f, 255 / 2048f); GL.Vertex2(-1 + 18.0602f * this.NormalizeX, 1 - 164.27379f * this.NormalizeY);
            GL.TexCoord2(2046 / 2048f, 255 / 2048f); GL.Vertex2(-1 + 113.37793f * this.NormalizeX, 1 - 164.27379f * this.NormalizeY);
            GL.TexCoord2(2046 / 2048f, 1 / 2048f); GL.Vertex2(-1 + 113.37793f * this.NormalizeX, 1 - 69.11519f * this.NormalizeY);
            GL.TexCoord2(1538 / 2048f, 1 / 2048f); GL.Vertex2(-1 + 18.0602f * this.NormalizeX, 1 - 69.11519f * this.NormalizeY);
            GL.End();
        } else {
            GL.Begin(PrimitiveType.Quads);
            GL.TexCoord2(1538 / 2048f, 511 / 2048f); GL.Vertex2(-1 + 18.0602f * this.NormalizeX, 1 - 164.27379f * this.NormalizeY);
            GL.TexCoord2(2046 / 2048f, 511 / 2048f); GL.Vertex2(-1 + 113.37793f * this.NormalizeX, 1 - 164.27379f * this.NormalizeY);
            GL.TexCoord2(2046 / 2048f, 257 / 2048f); GL.Vertex2(-1 + 113.37793f * this.NormalizeX, 1 - 69.11519f * this.NormalizeY);
            GL.TexCoord2(1538 / 2048f, 257 / 2048f); GL.Vertex2(-1 + 18.0602f * this.NormalizeX, 1 - 69.11519f * this.NormalizeY);
            GL.End();
        }
        GL.Enable(EnableCap.AlphaTest);
        GL.Enable(EnableCap.Blend);

        // Buttons are drawn with ViewScaleX/Y, while the spinners below use ContentNormalizeX/Y. A
        // control moved from one group to the other needs the matching pair.
        this.BackButton.Draw(this.ViewScaleX, this.ViewScaleY, 1f);

        this.ASpinner.Draw(this.ContentNormalizeX, this.ContentNormalizeY, 1f);
        this.BSpinner.Draw(this.ContentNormalizeX, this.ContentNormalizeY, 1f);
        this.CSpinner.Draw(this.ContentNormalizeX, this.ContentNormalizeY, 1f);
        this.DSpinner.Draw(this.ContentNormalizeX, this.ContentNormalizeY, 1f);
        this.ESpinner.Draw(this.ContentNormalizeX, this.ContentNormalizeY, 1f);

        this.AIncrease.Draw(this.ViewScaleX, this.ViewScaleY, 1f);
        this.BIncrease.Draw(this.ViewScaleX, this.ViewScaleY, 1f);
        this.CIncrease.Draw(this.ViewScaleX, this.ViewScaleY, 1f);
        this.DIncrease.Draw(this.ViewScaleX, this.ViewScaleY, 1f);
        this.EIncrease.Draw(this.ViewScaleX, this.ViewScaleY, 1f);

        this.TextBuilder.SetScaleX(this.ContentNormalizeX);
        this.TextBuilder.SetScaleY(this.ContentNormalizeY);
        // Font size is 9 scaled by Map.Scale and then truncated, so a scale of 1.5 gives 13.
        this.TextBuilder.SetFontSize((int)(9f * AppContext.Map.Scale));

        var session = AppContext.GetInstance().GetSession();
        var font = AppContext.GetInstance().GetHost().Textures;
        // Text positions are read from Display.Trig.Weights by index and then scaled into content
        // space.
        this.TextBuilder.Position = new Vector3(-1f + Display.Trig.Weights[209] * this.ContentNormalizeX, 1f - Display.Trig.Weights[110] * this.ContentNormalizeY, 0f);
        // Only the player name passes false as the last DrawText argument; the other labels use
        // its default.
        Utl.DrawText(session.PlayerName, this.TextBuilder, font, false);

        // Level and PointsToNextLevel are the values Spinner_ValueChanged last stored in the
        // session, so they follow the spinners without further work here.
        this.TextBuilder.Position = new Vector3(-1f + Display.Trig.Weights[81] * this.ContentNormalizeX, 1f - Display.Trig.Weights[228] * this.ContentNormalizeY, 0f);
        Utl.DrawText(session.Stats.Level.ToString(), this.TextBuilder, font);

        this.TextBuilder.Position = new Vector3(-1f + Display.Trig.Weights[81] * this.ContentNormalizeX, 1f - Display.Trig.Weights[250] * this.ContentNormalizeY, 0f);
        Utl.DrawText(session.Stats.PointsToNextLevel.ToString(), this.TextBuilder, font);

        this.TextBuilder.Position = new Vector3(-1f + Display.Trig.Weights[246] * this.ContentNormalizeX, 1f - Display.Trig.Weights[298] * this.ContentNormalizeY, 0f);
        // Attack and defense each print two values joined by one looked-up separator; damage below
        // joins its minimum and maximum with a different one.
        Utl.DrawText(session.Stats.GetAttack().ToString() + StringDecoder.LookupString(-1118858190) + session.Stats.GetAttack().ToString(), this.TextBuilder, font);
        this.TextBuilder.Position = new Vector3(-1f + Display.Trig.Weights[246] * this.ContentNormalizeX, 1f - Display.Trig.Weights[321] * this.ContentNormalizeY, 0f);
        Utl.DrawText(session.Stats.GetDefense().ToString() + StringDecoder.LookupString(-1118858190) + session.Stats.GetDefense().ToString(), this.TextBuilder, font);
        this.TextBuilder.Position = new Vector3(-1f + Display.Trig.Weights[246] * this.ContentNormalizeX, 1f - Display.Trig.Weights[344] * this.ContentNormalizeY, 0f);
        // Each stat row reads its vertical offset from its own Weights index, while all of them
        // share index 246 for the horizontal offset.
        Utl.DrawText(session.Stats.Armor.ToString(), this.TextBuilder, font);
        this.TextBuilder.Position = new Vector3(-1f + Display.Trig.Weights[246] * this.ContentNormalizeX, 1f - Display.Trig.Weights[368] * this.ContentNormalizeY, 0f);
        Utl.DrawText(session.Stats.GetMinDamage().ToString() + StringDecoder.LookupString(-1118858184) + session.Stats.GetMaxDamage().ToString(), this.TextBuilder, font);
        this.TextBuilder.Position = new Vector3(-1f + Display.Trig.Weights[246] * this.ContentNormalizeX, 1f - Display.Trig.Weights[392] * this.ContentNormalizeY, 0f);
        Utl.DrawText(session.Stats.GetHealth().ToString(), this.TextBuilder, font);
        this.TextBuilder.Position = new Vector3(-1f + Display.Trig.Weights[246] * this.ContentNormalizeX, 1f - Display.Trig.Weights[416] * this.ContentNormalizeY, 0f);
        Utl.DrawText(session.Stats.GetMana().ToString(), this.TextBuilder, font);
        this.TextBuilder.Position = new Vector3(-1f + Display.Trig.Weights[246] * this.ContentNormalizeX, 1f - Display.Trig.Weights[440] * this.ContentNormalizeY, 0f);
        Utl.DrawText(session.Stats.GetSpeed().ToString(), this.TextBuilder, font);
    }
}
