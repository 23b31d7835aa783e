using System;
using OpenTK;

/// <summary>
/// One chat or notice line: its text, the time it was posted and the name it is shown under.
/// A null sender is drawn as the session's own label.
/// </summary>
public partial class ChatMessage
{
    /// <summary>
    /// Text colours picked by a leading digit 0-7 in a line or by a style index.
    /// </summary>
    public static Vector4[] TextColors = new Vector4[]
    {
        new Vector4(1f, 1f, 1f, 1f),
        new Vector4(1f, 0.3f, 0.3f, 1f),
        new Vector4(0.3f, 1f, 0.3f, 1f),
        new Vector4(0.4f, 0.6f, 1f, 1f),
        new Vector4(1f, 1f, 0.3f, 1f),
        new Vector4(0.3f, 1f, 1f, 1f),
        new Vector4(1f, 0.4f, 1f, 1f),
        new Vector4(1f, 0.5f, 0f, 1f)
    };

    public string Text;
    public DateTime Time;
    public string Sender;

    public ChatMessage(string text, DateTime time)
    {
        Text = text;
        Time = time;
    }
}
