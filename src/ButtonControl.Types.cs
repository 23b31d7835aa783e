public sealed partial class ButtonControl
{
    /// <summary>
    /// Pointer state of a button, one bit per state (IsEnabledState masks Normal and
    /// PressedOutside). Default is the key of the region drawn for any state without a region of
    /// its own; Any and ThreeStates register such a catch-all region. Selected and Highlighted
    /// name the pressed look (IsHighlighted tests Pressed).
    /// </summary>
    [System.Flags]
    public enum ButtonState
    {
        Default = 0,
        Any = Default,
        ThreeStates = Default,
        Normal = 1,
        Hover = 2,
        Pressed = 4,
        Selected = Pressed,
        Highlighted = Pressed,
        PressedOutside = 8,
        Disabled = 16,
    }

    /// <summary>
    /// Index into the button's two region tables: 0 holds the inactive look, 1 the active look
    /// (see SetActive). Base, Background and Default name the inactive table.
    /// </summary>
    public enum RegionLayer
    {
        Base = 0,
        Background = Base,
        Default = Base,
        Overlay = 1,
        Selected = Overlay,
    }

    /// <summary>
    /// Where Draw puts the caption text: Offset drops it a few pixels below the top and pushes it
    /// down while pressed; Tinted puts it at the top and colours it by state. Center is the
    /// placement of dialog option rows, drawn the Tinted way.
    /// </summary>
    public enum TextPlacementMode
    {
        Offset,
        Tinted,
        Center = Tinted,
    }

    private sealed partial class StateRegion
    {
        /// <summary>
        /// Which texture a region reads: a numbered texture, a TextureAtlas slot, or a glyph
        /// texture built from text.
        /// </summary>
        public enum RegionSource
        {
            Texture,
            Slot,
            Glyph,
        }
    }
}
