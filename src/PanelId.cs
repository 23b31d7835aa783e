/// <summary>
/// Key of a panel in AppContext.Panels, one per panel that AppContext.BuildPanels registers.
/// None stands for "no panel" (ViewerState.Context when no dialog holds the input).
/// </summary>
public enum PanelId
{
    None,
    Hud,
    Help,
    DebugInfo,
    Equipment,
    Confirm,
    Placement,
    ItemPlacement,
    Splash,
    ItemList,
    Chat,
    QuickBar,
    BlockTargeting,
    ChunkTargeting,
    Login,
    TileSelection,
    TextureEditor,
    AttributePoints,
    CandidateList,
}
