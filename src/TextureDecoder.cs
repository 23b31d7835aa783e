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
        byte[] fileData = null;
        try
        {
            ResourcePathResolver.ResolveSuffixedPath(StringDecoder.LookupString(-1118832803), ResourcePathResolver.PathKind.Texture, out string path);
            fileData = File.ReadAllBytes(path);
        }
        catch (FileNotFoundException)
        {
            Logger.GetInstance().Write(Logger.LogLevel.Fatal, StringDecoder.LookupString(-1118832862), string.Format(StringDecoder.LookupString(-1118832845), StringDecoder.LookupString(-1118832803)), StringDecoder.LookupString(-1118832658), StringDecoder.LookupString(-1118832641), 23);
            throw;
        }
        
        // Incorrect File Length
        if (fileData.Length < 131090)
        {
            return null;
        }
        int width = 256;
        int height = 256;
        byte[] pixels = new byte[width * 4 * height];
        fixed (byte* ptr = &pixels[0])
        {
            byte* next = ptr;
            // Each 2-byte pixel expands each nibble to the top of its own byte, so channel values
            // range from 0 to 240.
            for (int i = 18; i < 131090; i += 2)
            {
                *(next++) = (byte)((fileData[i + 1] & 15) << 4);
                *(next++) = (byte)(fileData[i] & 240);
                *(next++) = (byte)((fileData[i] & 15) << 4);
                *(next++) = (byte)(fileData[i + 1] & 240);
            }
        }
        return pixels;
    }

    /// <summary>
    /// Decodes a texture file named by its id into 256x256 32-bit pixels: ids from 60000 up hold
    /// 4-bit channels, lower ids a bit-packed layout. The bytes come in the order of
    /// EntryEditorForm.LoadSprite's Format32bppArgb bitmap (blue, green, red, alpha), or in GL's
    /// RGBA order when rgba is set.
    /// </summary>
    public static unsafe byte[] DecodePixels(byte[] data, int resourceId, bool rgba)
    {
        byte[] pixelBuffer = new byte[262144];
        fixed (byte* Ptr = &pixelBuffer[0])
        {
            byte* pixel = Ptr;
            // Pixel data starts after an 0x12-byte header. There are 65536 two-byte pixels, so
            // the file must be at least 0x20012 bytes long.
            for (int i = 0x12; i < 0x20012; i += 2)
            {
                char r, g, b, a;
                if (resourceId >= 60000)
                {
                    r = (char)(data[i + 1] & 0xF0);
                    // Each 4-bit nibble is scaled by 16, so 0xF becomes 0xF0.
                    g = (char)((data[i + 1] & 0xF) * 0x10);
                    b = (char)(data[i] & 0xF0);
                    a = (char)((data[i] & 0xF) * 0x10);
                }
                else
                {
                    int i1 = (data[i] & 0x80) >> 7;
                    int j1 = (data[i] & 0x40) >> 6;
                    int k1 = (data[i] & 0x20) >> 5;
                    int l1 = data[i] & 0x01;
                    int i2 = (data[i + 1] & 0x80) >> 7;
                    int k2 = (data[i + 1] & 0x02) >> 1;
                    int l2 = data[i + 1] & 0x01;
                    b = (char)((k2 << 7) + (l2 << 6) + (i1 << 5) + (j1 << 4));
                    a = (char)((data[i] & 0x1E) << 3);
                    g = (char)((data[i + 1] & (0x7C + (k1 << 1) + l1)) << 1);
                    // Red stays at 0xFF unless the top bit of the second byte is clear.
                    r = (char)0xFF;
                    if (i2 == 0)
                        r = (char)((data[i + 1] & (0x7C + k1 + (l1 << 1))) << 1);
                }
                // In LoadSprite's bitmap a is the blue byte, b green, g red and r alpha; GL's RGBA
                // order swaps the first and third byte.
                *pixel++ = (byte)(rgba ? g : a);
                *pixel++ = (byte)b;
                *pixel++ = (byte)(rgba ? a : g);
                *pixel++ = (byte)r;
            }
        }
        return pixelBuffer;
    }
}
