public partial class ChatMessage
{
    /// <summary>
    /// Colour of a line, by the same index as the ccu colour table.
    /// </summary>
    public enum ColorCode
    {
        White = 0,
        Red = 1,
        Green = 2,
        Blue = 3,
        Yellow = 4,
        Cyan = 5,
        Magenta = 6,
        Orange = 7,
    }
}
