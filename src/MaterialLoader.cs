using System.Drawing;
using System.IO;
using Fendavio;
using OpenTK.Graphics;

internal sealed class MaterialLoader
{
    /// <summary>
    /// Parses a material record. Both a missing file and any read failure end as
    /// FileNotFoundException after logging.
    /// </summary>
    internal static SpriteFrame LoadMaterial(int id)
    {
        byte[] array = null;
        try
        {
            ResourcePathResolver.ResolveIndexedPath(id, ResourcePathResolver.PathKind.表情リップシンク表情瞬き用拡張, out string path);
            array = File.ReadAllBytes(path);
        }
        catch (FileNotFoundException)
        {
            Logger.GetInstance().Write(Logger.LogLevel.Fatal, StringDecoder.LookupString(-1118833424), string.Format(StringDecoder.LookupString(-1118833471), id.ToString()), StringDecoder.LookupString(-1118844239), StringDecoder.LookupString(-1118833476), 26);
            throw;
        }
        catch (System.Exception)
        {
            Logger.GetInstance().Write(Logger.LogLevel.Fatal, StringDecoder.LookupString(-1118832820), string.Format(StringDecoder.LookupString(-1118833471), id.ToString()), StringDecoder.LookupString(-1118844239), StringDecoder.LookupString(-1118833476), 31);
            throw new FileNotFoundException();
        }

        ColorFormat format;
        // The id range picks the layout: the secondary range uses a 52-byte float header and two
        // ints, the others 68 bytes and six ints.
        if (id < 16384)
        {
            format = ColorFormat.Primary;
        }
        else if (id >= 16384 && id < 32768)
        {
            format = ColorFormat.Secondary;
        }
        else if (id >= 32768 && id < 48000)
        {
            format = ColorFormat.Tertiary;
        }
        else
        {
            format = ColorFormat.Other;
        }

        int num = ((format != ColorFormat.Secondary) ? 68 : 52);
        float[] xys = new float[num / 4];
        for (int i = 0; i < xys.Length; i++)
        {
            xys[i] = System.BitConverter.ToSingle(array, i * 4);
        }
        
        // Tint and blend are eight bytes right after the floats; num keeps advancing through each
        // later field.
        Color4 tint = new Color4(array[num++], array[num++], array[num++], array[num++]);
        Color4 blend = new Color4(array[num++], array[num++], array[num++], array[num++]);

        byte key = 0;
        AlphaMode alphaMode;
        if (format == ColorFormat.Secondary)
        {
            alphaMode = AlphaMode.Blended;
        }
        else
        {
            // Bit 0x20 of the flag byte turns on colour keying; the same byte is kept as the key,
            // and it is still read again by the int table.
            if ((array[num] & 0x20) != 0)
            {
                alphaMode = AlphaMode.ColorKeyed;
            }
            else
            {
                alphaMode = AlphaMode.Opaque;
            }
            // Transparent color key
            key = array[num];
        }
        int[] array2 = null;
        if (format == ColorFormat.Secondary)
        {
            array2 = [array[num++] + (array[num++] << 8), array[num++] + (array[num++] << 8)];
        }
        else
        {
            array2 =
            [
                array[num++] + (array[num++] << 8),
                array[num++] + (array[num++] << 8),
                array[num++] + (array[num++] << 8),
                array[num++] + (array[num++] << 8),
                array[num++] + (array[num++] << 8),
                array[num++] + (array[num++] << 8)
            ];
        }

        // A 32-bit packed word: bits 0-2 and 3-5 give the first cell coordinates, and each of five
        // cells takes 6 bits.
        int num3 = array[num++] + (array[num++] << 8) + (array[num++] << 16) + (array[num++] << 24);
        int num4 = num3 & 7;
        int num5 = (num3 & 56) >> 3;

        RectangleF[] array3 = new RectangleF[5];
        int num6 = ((alphaMode == AlphaMode.Opaque || alphaMode == AlphaMode.Blended) ? 1 : 2);
        int num7 = ((alphaMode != AlphaMode.Opaque) ? 2 : 1);
        for (int j = 0; j < 5; j++)
        {
            int num15 = (num3 & (7 << (j * 6))) >> (j * 6 + 0);
            int num16 = (num3 & (7 << (j * 6 + 3))) >> (j * 6 + 3);
            // Cells are 1/8 of the atlas; the 0.5-texel offset and the 1/256 shrink keep sampling
            // inside a cell. Colour-keyed cells are two cells wide, non-opaque ones two tall.
            array3[j] = new RectangleF((num15 / 8f * 255f + 0.5f) / 256f, (num16 / 8f * 255f + 0.5f) / 256f, num6 / 8f - 1f/256, num7 / 8f - 1f/256);
        }
        
        int astId = array[num++] + (array[num++] << 8);
        
        return new SpriteFrame(id, format, xys, array2, tint, blend, key, alphaMode, num4, num5, array3, astId);
    }
}
