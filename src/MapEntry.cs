/*
 * Holds an item together with a TagInfo and converts integer keys to four-character codes and
 * back. EncodeKey splits the value into value / 10 and a letter from value % 10. DecodeKey
 * reverses this and reads the index back as two hex digits.
 */
using System;

/// <summary>
/// A small item.
/// </summary>
public class MapEntry : IdentifiedItem
{
    public readonly TagInfo Definition;

    public MapEntry(int __itemCode, string __name, MeshData __mesh, TagInfo __mapSprite)
        : base(__itemCode, __name, __mesh)
    {
        this.Definition = __mapSprite;
    }

    public override string ToString()
    {
        return Id.ToString("[ITM0000:Name]");
    }

    public static string EncodeKey(int value) 
    { 
        // For 1234: index 123 and variant 4, which gives the suffix 'E'.
        int index = value / 10;
        int variant = value % 10;
        string suffix = ((char)('A' + variant)).ToString();
        // The index decides which looked-up prefix is used.
        if (index < 128)
        {
            return StringDecoder.LookupString(-1118841839) + index.ToString(StringDecoder.LookupString(-1118842046)) + suffix;
        }
        return StringDecoder.LookupString(-1118841831) + index.ToString(StringDecoder.LookupString(-1118842046)) + suffix;
    }

    public static int DecodeKey(string code) 
    { 
        // Characters 1–2 are read as hex and character 3 as the letter. For "?7BE": 0x7B = 123,
        // and 'E' − 'A' = 4, which gives 1234.
        int index = Convert.ToInt32(code.Substring(1, 2), 16);
        char suffix;
        char.TryParse(code.Substring(3, 1), out suffix);
        return index * 10 + (suffix - 'A');
    }
}
