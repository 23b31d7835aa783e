public partial class ChatMessage
{
    /// <summary>
    /// Colour scheme of the chat lines (ViewerState.ColorScheme). No member is named in the code.
    /// </summary>
    public enum ColorCode
    {
    }
}
