/*
 * Holds the application's process-wide state as static fields and one eagerly created instance,
 * and builds the user interface panels at startup. Start runs display setup, then BuildPanels,
 * then stores a new movement session and new options on the singleton. BuildPanels reads the host
 * viewer and Localization from that same singleton, so SetHost must be called and Localization
 * assigned before Start. Every panel is registered in the static Panels dictionary under its
 * PanelId. Some panels are also added to the host viewer's controls or passed to the HUD panel's
 * ForwardPointerInput. The other members are plain getters and setters and a language check that
 * picks a key set.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;

using OpenTK;
using OpenTK.Graphics.OpenGL;

using SharpDX.DirectSound;

public sealed partial class AppContext
{
    /// <summary>
    /// CurrentLabel and MainPanel start null; BuildPanels sets MainPanel to the HUD screen.
    /// </summary>
    static public       string                      CurrentLabel;
    static public       HudScreen                   MainPanel;

    /// <summary>
    /// BuildPanels reads this for panel titles and option texts, so it must be assigned before
    /// Start runs.
    /// </summary>
    public Localization Localization;

    #region PlayerVars

    #region Static

    /// <summary>
    /// Created during type initialization, before later static fields in this file such as Panels
    /// and Map are set; the empty constructor never touches them.
    /// </summary>
    private static    AppContext                  instance      = new AppContext();

    #endregion
    #endregion
    #region Vars

    public static      string DataDirectory = string.Empty;
    /// <summary>
    /// The four key dictionaries start empty. SelectKeySet hands out ActiveKeys itself, so changes
    /// made through its result change this shared field.
    /// </summary>
    public static      Dictionary<string, bool>                               ActiveKeys    = new Dictionary<string, bool>();
    public static      Dictionary<string, bool>                               ExpandedKeys  = new Dictionary<string, bool>();
    public static      Dictionary<string, bool>                               VisibleKeys   = new Dictionary<string, bool>();
    public static      Dictionary<string, bool>                               EnabledKeys   = new Dictionary<string, bool>();

    /// <summary>
    /// Created but not started; a new Stopwatch reports zero elapsed time until Start is called on
    /// it.
    /// </summary>
    public static      Stopwatch                  FrameTimer    = new Stopwatch();
    public static      bool IsRunning     = false;
    /// <summary>
    /// session and options stay null until Start sets them. host and state only change through
    /// SetHost and SetState.
    /// </summary>
    private            MovementController         session;
    private            ViewerState                            host;
    private            ViewerSettings state;

    private OptionsData options;

    /// <summary>
    /// Minus one in BoundTextureId means no texture is bound.
    /// </summary>
    public static      int                                                   FrameCount    = 0,
                                                                               BoundTextureId = -1;

    public static      ResourceLoader                   ActiveScene = null;
    #endregion

    #region Skins

    #region Vars

    /// <summary>
    /// Holds one panel per PanelId. BuildPanels fills it with Add, which throws ArgumentException
    /// when a key is already present.
    /// </summary>
    public static      Dictionary<PanelId, DialogScreen>  Panels = new Dictionary<PanelId, DialogScreen>();
    /// <summary>
    /// Building this map also builds its ChunkManager, with two 4,194,304-entry bool arrays, during
    /// type initialization.
    /// </summary>
    public static      WorldMap Map          = new WorldMap();

    #endregion

    #region Methods

    /// <summary>
    /// Private, so code outside the class reaches AppContext only through GetInstance.
    /// </summary>
    private AppContext()
    {
    }

    /// <summary>
    /// Order matters: BuildPanels reads the host viewer and Localization, so SetHost and
    /// Localization must come before Start. The session and options are only set after all panels
    /// exist.
    /// </summary>
    public static void Start()
    {
        Display.Initialize();
        BuildPanels();
        GetInstance().SetSession(new MovementController(  ResourceCache.PrimarySprite, ResourceCache.SecondarySprite ));
        // The created SceneStateStore is not stored here; only its construction runs, with an
        // empty string.
        new SceneStateStore(String.Empty);
        GetInstance().SetOptions(new OptionsData());
    }

    /// <summary>
    /// Calling this a second time replaces MainPanel and adds its content to the viewer again, and
    /// then the first Panels.Add throws on the duplicate Hud key.
    /// </summary>
    public static void BuildPanels()
    {
        // The HUD is 800 by 600, docked and fixed in place, and its content panel joins the host
        // viewer's controls. Several later panels are passed to its ForwardPointerInput.
        MainPanel = new HudScreen(PanelId.Hud, new Size(800, 600), MessageBoxButtons.AbortRetryIgnore, DockMode.Docked);
        MainPanel.isDraggable = false;
        GetInstance().GetHost().Viewer.Controls.Add(MainPanel.ContentPanel);
        Panels.Add(PanelId.Hud, MainPanel);

        DialogScreen help = new DialogScreen(PanelId.Help, new Size(400, 350), MessageBoxButtons.OK, DockMode.Floating);

        // Texts come from StringDecoder.LookupString by integer key.
        help.Title = StringDecoder.LookupString(-1118845849);
        help.ScaleWithViewport = true;
        // The array holds exactly 15 entries; the last one joins two strings around
        // CursorSet.VersionText.
        help.Footnotes = new String[15] { StringDecoder.LookupString(-1118845844), StringDecoder.LookupString(-1118845831), StringDecoder.LookupString(-1118845891), StringDecoder.LookupString(-1118845719), StringDecoder.LookupString(-1118845785), StringDecoder.LookupString(-1118845777), StringDecoder.LookupString(-1118845785), StringDecoder.LookupString(-1118845083), StringDecoder.LookupString(-1118845071), StringDecoder.LookupString(-1118845785), StringDecoder.LookupString(-1118845101), StringDecoder.LookupString(-1118845150), StringDecoder.LookupString(-1118845785), StringDecoder.LookupString(-1118845172), StringDecoder.LookupString(-1118844981) + (CursorSet.VersionText) + StringDecoder.LookupString(-1118845022) };

        // Help is registered only after its footnotes are filled. One lookup key appears in four
        // of the fifteen slots, so those slots repeat one text.
        Panels.Add(PanelId.Help, help);
        DialogScreen debugInfo = new DialogScreen(PanelId.DebugInfo, new Size(200, 250), MessageBoxButtons.YesNo, DockMode.Floating);

        // The title comes from the localized entry under a looked-up key, not straight from a
        // lookup string as it does for help.
        debugInfo.Title = GetInstance().Localization.Entries[StringDecoder.LookupString(-1118845014)].GetText();
        debugInfo.IsPinned = true;
        // Eight tool names are read in the order 1, 2, 3, 6, 17, 16, 13, 14. Each number is
        // formatted with the same looked-up format string to build the ToolNames key, so
        // reordering the array reorders the options.
        debugInfo.Options = new String[8] { GetInstance().Localization.ToolNames[1.ToString(StringDecoder.LookupString(-1118840505))].GetText(), GetInstance().Localization.ToolNames[2.ToString(StringDecoder.LookupString(-1118840505))].GetText(), GetInstance().Localization.ToolNames[3.ToString(StringDecoder.LookupString(-1118840505))].GetText(), GetInstance().Localization.ToolNames[6.ToString(StringDecoder.LookupString(-1118840505))].GetText(), GetInstance().Localization.ToolNames[17.ToString(StringDecoder.LookupString(-1118840505))].GetText(), GetInstance().Localization.ToolNames[16.ToString(StringDecoder.LookupString(-1118840505))].GetText(), GetInstance().Localization.ToolNames[13.ToString(StringDecoder.LookupString(-1118840505))].GetText(), GetInstance().Localization.ToolNames[14.ToString(StringDecoder.LookupString(-1118840505))].GetText() };
        debugInfo.TextBuilder.SetAlignment(Fendavio.Utl.TextAlignment.Right);
        debugInfo.BaseOffset = 2;
        debugInfo.ExtraOffset = 2;
        debugInfo.ScaleWithViewport = true;
        Panels.Add(PanelId.DebugInfo, debugInfo);

        EmptyPanel equipment = new EmptyPanel(PanelId.Equipment, new Size(100, 434), MessageBoxButtons.AbortRetryIgnore, DockMode.Floating);

        equipment.Options = new String[28];
        // Fills all 28 slots from the OptionTexts keys 0 through 27, formatted the same way as the
        // debug keys.
        for (int i = 0; i < 28; i++)
        {
            equipment.Options[i] = GetInstance().Localization.OptionTexts[i.ToString(StringDecoder.LookupString(-1118840505))].GetText();
        }
        equipment.Margin = 1;
        equipment.BaseOffset = 1;
        equipment.isDraggable = false;
        equipment.Offset = new Point(142, 116);
        equipment.Anchoring = AnchorMode.Relative;
        equipment.ScaleWithViewport = true;
        equipment.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        // A new builder replaces the default TextBuilder before alignment is set, while debugInfo
        // above changes its existing TextBuilder in place.
        equipment.TextBuilder = new Fendavio.Utl.TextBuilder();
        equipment.TextBuilder.SetAlignment(Fendavio.Utl.TextAlignment.Left);
        Panels.Add(PanelId.Equipment, equipment);

        ConfirmDialog confirm = new ConfirmDialog(PanelId.Confirm, new Size(236, 150), MessageBoxButtons.AbortRetryIgnore, DockMode.Floating);

        confirm.Caption = GetInstance().Localization.Entries[StringDecoder.LookupString(-1118844993)].GetText();
        confirm.ScaleWithViewport = true;
        confirm.isInteractive = true;
        Panels.Add(PanelId.Confirm, confirm);
        PlacementScreen placement = new PlacementScreen(PanelId.Placement, new Size(300, 600), MessageBoxButtons.AbortRetryIgnore, DockMode.Docked);

        placement.isDraggable = false;
        placement.Offset = new Point(300, 0);
        placement.Anchoring = AnchorMode.Relative;
        placement.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        placement.ScaleWithViewport = true;
        Panels.Add(PanelId.Placement, placement);
        // placement, itemPlacement, itemList and quickBar are passed to
        // MainPanel.ForwardPointerInput. splash is configured like placement but is not.
        MainPanel.ForwardPointerInput(placement);
        ItemPlacementScene itemPlacement = new ItemPlacementScene(PanelId.ItemPlacement, new Size(300, 600), MessageBoxButtons.AbortRetryIgnore, DockMode.Docked);

        itemPlacement.isDraggable = false;
        itemPlacement.Offset = new Point(0, 0);
        itemPlacement.Anchoring = AnchorMode.Relative;
        itemPlacement.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        itemPlacement.ScaleWithViewport = true;
        Panels.Add(PanelId.ItemPlacement, itemPlacement);
        MainPanel.ForwardPointerInput(itemPlacement);
        SplashScreen splash = new SplashScreen(PanelId.Splash, new Size(300, 600), MessageBoxButtons.AbortRetryIgnore, DockMode.Docked);

        splash.isDraggable = false;
        splash.Offset = new Point(300, 0);
        splash.Anchoring = AnchorMode.Relative;
        splash.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        splash.ScaleWithViewport = true;
        Panels.Add(PanelId.Splash, splash);
        ItemListScreen itemList = new ItemListScreen(PanelId.ItemList, new Size(300, 600), MessageBoxButtons.AbortRetryIgnore, DockMode.Docked);

        itemList.isDraggable = false;
        itemList.Offset = new Point(0, 0);
        itemList.Anchoring = AnchorMode.Relative;
        itemList.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        itemList.ScaleWithViewport = true;
        Panels.Add(PanelId.ItemList, itemList);
        MainPanel.ForwardPointerInput(itemList);
        // chat starts enabled but hidden, at 1067 by 110.
        SilentDialogScreen chat = new SilentDialogScreen(PanelId.Chat, new Size(1067, 110), MessageBoxButtons.AbortRetryIgnore, DockMode.Floating);

        chat.isDraggable = false;
        chat.SetEnabled(true);
        chat.Anchoring = AnchorMode.Relative;
        chat.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;

        chat.IsVisible = false;
        chat.ScaleWithViewport = true;
        Panels.Add(PanelId.Chat, chat);
        EquipmentBar quickBar = new EquipmentBar(PanelId.QuickBar, new Size(138, 36), MessageBoxButtons.AbortRetryIgnore, DockMode.Docked);

        quickBar.isDraggable = false;
        quickBar.SetEnabled(true);
        quickBar.Offset = new Point(0, 72);
        quickBar.Anchoring = AnchorMode.Relative;
        quickBar.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        quickBar.ScaleWithViewport = true;
        Panels.Add(PanelId.QuickBar, quickBar);
        MainPanel.ForwardPointerInput(quickBar);
        // The two targeting dialogs are Detached and registered with only their constructor
        // settings.
        DialogScreen blockTargeting = new DialogScreen(PanelId.BlockTargeting, new Size(280, 586), MessageBoxButtons.AbortRetryIgnore, DockMode.Detached);

        Panels.Add(PanelId.BlockTargeting, blockTargeting);
        DialogScreen chunkTargeting = new DialogScreen(PanelId.ChunkTargeting, new Size(280, 456), MessageBoxButtons.AbortRetryIgnore, DockMode.Detached);

        Panels.Add(PanelId.ChunkTargeting, chunkTargeting);
        LoginDialog login = new LoginDialog(PanelId.Login, new Size(251, 241), MessageBoxButtons.AbortRetryIgnore, DockMode.Docked);

        login.ScaleWithViewport = true;
        login.isDraggable = false;
        // Half the login view height over 600: a height of 241 gives 120.5 / 600, about 0.2008.
        // Dividing by 2f keeps the result fractional even if Height is an integer.
        login.AnchorPoint.Y = (login.ViewBounds.Height / 2f) / 600f;
        login.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        // login, textureEditor and attributePoints, like MainPanel, add their content panels to
        // the host viewer's controls; the other panels do not.
        GetInstance().GetHost().Viewer.Controls.Add(login.ContentPanel);
        Panels.Add(PanelId.Login, login);
        TileSelectionPanel tileSelection = new TileSelectionPanel(PanelId.TileSelection, new Size(351, 362), MessageBoxButtons.AbortRetryIgnore, DockMode.Floating);

        tileSelection.ScaleWithViewport = true;
        tileSelection.isDraggable = true;
        tileSelection.isInteractive = true;
        Panels.Add(PanelId.TileSelection, tileSelection);
        TextureEditorScreen textureEditor = new TextureEditorScreen(PanelId.TextureEditor, new Size(351, 301), MessageBoxButtons.AbortRetryIgnore, DockMode.Floating);

        textureEditor.ScaleWithViewport = true;
        textureEditor.isDraggable = false;
        GetInstance().GetHost().Viewer.Controls.Add(textureEditor.ContentPanel);
        Panels.Add(PanelId.TextureEditor, textureEditor);
        AttributePointsScene attributePoints = new AttributePointsScene(PanelId.AttributePoints, new Size(300, 600), MessageBoxButtons.AbortRetryIgnore, DockMode.Docked);

        attributePoints.ScaleWithViewport = true;
        attributePoints.isDraggable = false;
        attributePoints.Offset = new Point(0, 0);
        attributePoints.Anchoring = AnchorMode.Relative;
        attributePoints.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        GetInstance().GetHost().Viewer.Controls.Add(attributePoints.ContentPanel);
        Panels.Add(PanelId.AttributePoints, attributePoints);
        // candidateList is the eighteenth and last panel this method registers.
        CandidateListScreen candidateList = new CandidateListScreen(PanelId.CandidateList, new Size(150, 250), MessageBoxButtons.AbortRetryIgnore, DockMode.Floating);

        candidateList.ScaleWithViewport = true;
        candidateList.isDraggable = false;
        candidateList.isInteractive = true;
        Panels.Add(PanelId.CandidateList, candidateList);
    }

    #endregion

    #region Culture-specific

    /// <summary>
    /// Gives ActiveKeys only for three language strings and null for any other value, including
    /// a null Language; callers must check for null.
    /// </summary>
    public static Dictionary<string, bool> SelectKeySet()
    {
        // GetState must return a set ViewerSettings, or reading Language throws
        // NullReferenceException.
        string language = GetInstance().GetState().Language;

        // String == compares values ordinally, so a language that differs only in letter case
        // returns null.
        if (language == StringDecoder.LookupString(-1118842518)
            || language == StringDecoder.LookupString(-1118845052)
            || language == StringDecoder.LookupString(-1118845045))
        {
            return ActiveKeys;
        }

        return null;
    }

    /// <summary>
    /// Always returns the single instance made at type initialization, so the result is never null.
    /// </summary>
    public static AppContext GetInstance()
    {
        return instance;
    }

    public MovementController GetSession()
    {
        return this.session;
    }

    public void SetSession(MovementController value)
    {
        this.session = value;
    }

    /// <summary>
    /// Null until SetHost is called; BuildPanels dereferences the result through Viewer.
    /// </summary>
    public ViewerState GetHost()
    {
        return this.host;
    }

    public void SetHost(ViewerState value)
    {
        this.host = value;
    }

    /// <summary>
    /// Null until SetState is called; SelectKeySet reads Language through it.
    /// </summary>
    public ViewerSettings GetState()
    {
        return this.state;
    }

    public void SetState(ViewerSettings value)
    {
        this.state = value;
    }

    /// <summary>
    /// Null until Start or another caller uses SetOptions.
    /// </summary>
    public OptionsData GetOptions()
    {
        return this.options;
    }
    public void SetOptions(OptionsData value)
    {
        this.options = value;
    }
    #endregion
    #endregion
}
