/*
 * Shows one tile from the world index: its 64-pixel icon from one of three atlases, its label, the
 * current unit's name if one is set, and up to four choice buttons. LoadTile fills the buttons
 * from the tile's children, storing each child's SubId in the button's Index and its SubLabel as
 * the caption. A choice click sends the tile's Major code with that Index through CommandRouter,
 * while Back only disables the panel. Only the base panel is drawn until a tile is loaded, and a
 * translation change reloads the tile from CurrentTile.Major.
 */
using System.Drawing;
using System.Windows.Forms;
using Fendavio;
using OpenTK;
using OpenTK.Graphics.OpenGL;

public sealed class TileSelectionPanel : DialogScreen
{
    public EntryTable.TileData CurrentTile;
    public ButtonControl BackButton;
    public WanderingActor CurrentUnit;
    /// <summary>
    /// Fixed at four slots; a loaded tile is expected to have at most four children, one per
    /// button.
    /// </summary>
    ButtonControl[] choiceButtons = new ButtonControl[4];

    public TileSelectionPanel(PanelId id, Size scaledResolution,
        MessageBoxButtons msgbuttons, DockMode dockMode)
        : base(id, scaledResolution, msgbuttons, dockMode)
    {
        // Back sits at (10, 300). The four choices form a two-by-two grid at x 90 and 215, y 300
        // and 330, each 118 by 23, and get their captions later from LoadTile.
        BackButton = new ButtonControl(StringDecoder.LookupString(-1118859193), AppContext.GetInstance().Localization.Entries[StringDecoder.LookupString(-1118858631)].GetText(), new Rectangle(10, 300, 74, 23), this, null, null);
        choiceButtons[0] = new ButtonControl(StringDecoder.LookupString(-1118858674), string.Empty, new Rectangle(90, 300, 118, 23), this, null, null);
        choiceButtons[1] = new ButtonControl(StringDecoder.LookupString(-1118858672), string.Empty, new Rectangle(215, 300, 118, 23), this, null, null);
        choiceButtons[2] = new ButtonControl(StringDecoder.LookupString(-1118858718), string.Empty, new Rectangle(90, 330, 118, 23), this, null, null);
        choiceButtons[3] = new ButtonControl(StringDecoder.LookupString(-1118858700), string.Empty, new Rectangle(215, 330, 118, 23), this, null, null);

        // Every choice shares OnChoiceClicked; the button's Index tells them apart.
        BackButton.AddClickHandler(new ButtonControl.ClickHandler(OnBackClicked));
        Items.Add(BackButton);
        foreach (ButtonControl choice in choiceButtons)
        {
            choice.AddClickHandler(new ButtonControl.ClickHandler(OnChoiceClicked));
            Items.Add(choice);
        }

        TextBuilder = new Utl.TextBuilder();
        TextBuilder.SetStyle(2);
    }

    public void SetCurrentUnit(WanderingActor actor)
    {
        CurrentUnit = actor;
    }

    public override void OnTranslationApplied()
    {
        // Only the Back caption is localized here; the choice captions come from the tile data, so
        // the tile is reloaded.
        BackButton.Text = AppContext.GetInstance().Localization.Entries[StringDecoder.LookupString(-1118858631)].GetText();
        if (CurrentTile != null)
            LoadTile(CurrentTile.Major);
    }

    void OnBackClicked(ButtonControl sender)
    {
        SetEnabled(false);
    }

    public override void OnInitialize()
    {
        BackButton.AddSpriteRegion(ButtonControl.RegionLayer.Background, ButtonControl.ButtonState.Normal, 62400, new Rectangle(0, 96, 64, 23), 256, 256);
        BackButton.AddSpriteRegion(ButtonControl.RegionLayer.Background, ButtonControl.ButtonState.Hover, 62400, new Rectangle(64 + 1, 96, 64, 23), 256, 256);
        foreach (ButtonControl choice in choiceButtons)
        {
            // The choice buttons reuse the same 64 by 23 background cells as Back, although they
            // are 118 wide.
            choice.AddSpriteRegion(ButtonControl.RegionLayer.Background, ButtonControl.ButtonState.Normal, 62400, new Rectangle(0, 96, 64, 23), 256, 256);
            choice.AddSpriteRegion(ButtonControl.RegionLayer.Background, ButtonControl.ButtonState.Hover, 62400, new Rectangle(64 + 1, 96, 64, 23), 256, 256);
        }

        // Icon atlas
        Display.GetTextureAtlas().ApplyRenderState(60500, true, true);
        Display.GetTextureAtlas().ApplyRenderState(60501, true, true);
        Display.GetTextureAtlas().ApplyRenderState(60502, true, true);
    }

    /// <summary>
    /// A tileId of zero is ignored and leaves the previously loaded tile in place.
    /// </summary>
    public void LoadTile(int tileId)
    {
        if (tileId == 0)
            return;

        // CurrentTile is replaced before the buttons are refilled.
        CurrentTile = Display.GetWorld().Index.GetTile(tileId);

        //Display the list of choices.
        for (int i = 0; i < CurrentTile.Children.Count; i++)
        {
            // Each child shows its button, stores its SubId for OnChoiceClicked and supplies the
            // caption from SubLabel; buttons past the child count are hidden.
            choiceButtons[i].visible = true;
            choiceButtons[i].Index = CurrentTile.Children[i].SubId;
            choiceButtons[i].Text = CurrentTile.Children[i].SubLabel;
        }
        for (int i = CurrentTile.Children.Count; i < 4; i++)
        {
            choiceButtons[i].visible = false;
        }
    }

    public void OnChoiceClicked(ButtonControl sender)
    {
        // Sends the tile's Major code with the clicked button's SubId.
        CommandRouter.SendCodeWithArg(CurrentTile.Major, sender.Index);
    }

    public override void OnRender(ViewerState state, float delta)
    {
        // The base panel is drawn first and the icon and text go on top; nothing else is drawn
        // before a tile is loaded.
        base.OnRender(state, delta);

        if (CurrentTile != null)
        {

            int atlasX;
            int atlasY;

            // Minor selects an atlas in blocks of 16: 0 to 15 use 60500, 16 to 31 use 60501 and 32
            // to 47 use 60502; larger values match no case and bind nothing here.
            switch (CurrentTile.Minor / 16)
            {
                case 0:
                    RenderState.BindTexture(60500, false);
                    break;
                case 1:
                    RenderState.BindTexture(60501, false);
                    break;
                case 2:
                    RenderState.BindTexture(60502, false);
                    break;
            }

            // Within a block, Minor % 16 picks one of 16 icons laid out 4 by 4 at 64 pixels. Minor
            // 21 gives block 1 and index 5, so atlasX = 5 % 4 * 64 = 64 and atlasY = 5 / 4 * 64 =
            // 64.
            atlasX = (CurrentTile.Minor % 16 % 4) * 64;
            atlasY = (CurrentTile.Minor % 16 / 4) * 64;

            GL.Begin(PrimitiveType.Quads);

            // The icon spans 15 to 79 across and 42 to 106 down in scaled pixels, a 64 by 64
            // square; the bottom corners use atlasY + 64.
            GL.TexCoord2(atlasX * (1f / 256f), (atlasY + 64) * (1f / 256f));
            GL.Vertex2(-1f + (int)(15 * AppContext.Map.Scale) * ContentNormalizeX,
                1f - (int)(106 * AppContext.Map.Scale) * ContentNormalizeY);

            GL.TexCoord2((atlasX + 64) * (1f / 256f), (atlasY + 64) * (1f / 256f));
            GL.Vertex2(-1f + (int)(79 * AppContext.Map.Scale) * ContentNormalizeX,
                1f - (int)(106 * AppContext.Map.Scale) * ContentNormalizeY);


            GL.TexCoord2((atlasX + 64) * (1f / 256f), (atlasY) * (1f / 256f));
            GL.Vertex2(-1f + (int)(79 * AppContext.Map.Scale) * ContentNormalizeX,
                1f - (int)(42 * AppContext.Map.Scale) * ContentNormalizeY);

            GL.TexCoord2(atlasX * (1f / 256f), (atlasY) * (1f / 256f));
            GL.Vertex2(-1f + (int)(15 * AppContext.Map.Scale) * ContentNormalizeX,
                1f - (int)(42 * AppContext.Map.Scale) * ContentNormalizeY);

            GL.End();

            TextBuilder.SetScaleX(ContentNormalizeX);
            TextBuilder.SetScaleY(ContentNormalizeY);
            TextBuilder.SetFontSize((int)(9 * AppContext.Map.Scale));

            // The unit name is centred at x 47, the middle of the icon, just below it at y 108.
            if (CurrentUnit != null)
            {
                TextBuilder.SetAlignment(Utl.TextAlignment.Center);
                TextBuilder.Position = new Vector3(-1f + (int)(47 * AppContext.Map.Scale) * ContentNormalizeX,
                    1f - (int)(108 * AppContext.Map.Scale) * ContentNormalizeY, 0f);
                Utl.DrawText(CurrentUnit.Scene.GetName(), TextBuilder, AppContext.GetInstance().GetHost().Textures, false);
            }

            // The tile label starts to the right of the icon at x 89, near the top.
            TextBuilder.SetAlignment(Utl.TextAlignment.Left);
            TextBuilder.Position = new Vector3(-1f + (int)(89 * AppContext.Map.Scale) * ContentNormalizeX,
                1f - (int)(30 * AppContext.Map.Scale) * ContentNormalizeY, 0f);
            Utl.DrawText(CurrentTile.Label, TextBuilder, AppContext.GetInstance().GetHost().Textures, false);

            //draw each control
            BackButton.Draw(ViewScaleX, ViewScaleY, 1f);
            // Only the buttons for existing children are drawn, matching the visibility set in
            // LoadTile.
            for (int i = 0; i < CurrentTile.Children.Count; i++)
            {
                choiceButtons[i].Draw(ViewScaleX, ViewScaleY, 1f);
            }
        }
    }
    
}
