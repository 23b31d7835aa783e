using System.IO;
using Fendavio;

public sealed class TextureDecoder
{
    /// <summary>
    /// Decodes a 16-bit, 4-bits-per-channel texture into 256x256 32-bit pixels. Returns null when
    /// the file is shorter than its 18-byte header plus 131072 pixel bytes.
    /// </summary>
    public static unsafe byte[] DecodeTextureAtlas()
    {
        byte[] array = null;
        try
        {
            ResourcePathResolver.ResolveSuffixedPath(StringDecoder.LookupString(-1118832803), ResourcePathResolver.PathKind.射撃武器用見えない関節状態SOT, out string path);
            array = File.ReadAllBytes(path);
        }
        catch (FileNotFoundException)
        {
            Logger.GetInstance().Write(Logger.LogLevel.Fatal, StringDecoder.LookupString(-1118832862), string.Format(StringDecoder.LookupString(-1118832845), StringDecoder.LookupString(-1118832803)), StringDecoder.LookupString(-1118832658), StringDecoder.LookupString(-1118832641), 23);
            throw;
        }
        return DecodePixels(array);
    }

    /// <summary>
    /// The decode of DecodeTextureAtlas, also used for the textures loaded by id.
    /// </summary>
    public static unsafe byte[] DecodePixels(byte[] array)
    {
        // Incorrect File Length
        if (array.Length < 131090)
        {
            return null;
        }
        int num = 256;
        int num2 = 256;
        byte[] array2 = new byte[num * 4 * num2];
        fixed (byte* ptr = &array2[0])
        {
            byte* ptr2 = ptr;
            // Each 2-byte pixel expands each nibble to the top of its own byte, so channel values
            // range from 0 to 240.
            for (int i = 18; i < 131090; i += 2)
            {
                *(ptr2++) = (byte)((array[i + 1] & 15) << 4);
                *(ptr2++) = (byte)(array[i] & 240);
                *(ptr2++) = (byte)((array[i] & 15) << 4);
                *(ptr2++) = (byte)(array[i + 1] & 240);
            }
        }
        return array2;
    }
}
