/*
 * Reads a material file by id into a SpriteFrame. The id range selects a ColorFormat, and that
 * format sets how many header floats (13 or 17) and 16-bit indices (2 or 6) follow, as well as how
 * the alpha mode is chosen. Tint and blend colours come next, then a packed word of atlas cells
 * that becomes five UV rectangles, and finally a 16-bit id.
 */
using System.Drawing;
using System.IO;
using Fendavio;
using OpenTK.Graphics;

internal sealed class MaterialLoader
{
    internal static SpriteFrame LoadMaterial(int id)
    {
        byte[] array = null;
        try
        {
            // The return value is ignored, so a failure only reaches the catch blocks through
            // ReadAllBytes. Any exception other than FileNotFoundException is logged and replaced
            // by a new FileNotFoundException.
            ResourcePathResolver.ResolveIndexedPath(id, ResourcePathResolver.PathKind.Material, out string path);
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

        // Secondary materials hold 52 bytes (13 floats) and all others 68 bytes (17 floats). The
        // same number is where the colour bytes begin.
        int offset = ((format != ColorFormat.Secondary) ? 68 : 52);
        float[] values = new float[offset / 4];
        for (int i = 0; i < values.Length; i++)
        {
            values[i] = System.BitConverter.ToSingle(array, i * 4);
        }
        
        // Tint and blend are eight bytes right after the floats; offset keeps advancing through each
        // later field.
        Color4 tint = new Color4(array[offset++], array[offset++], array[offset++], array[offset++]);
        Color4 blend = new Color4(array[offset++], array[offset++], array[offset++], array[offset++]);

        byte key = 0;
        AlphaMode alphaMode;
        if (format == ColorFormat.Secondary)
        {
            alphaMode = AlphaMode.Blended;
        }
        else
        {
            // The mode byte is read without advancing offset, so for non-Secondary formats the
            // same byte is also the low byte of the first index read below.
            if ((array[offset] & 0x20) != 0)
            {
                alphaMode = AlphaMode.ColorKeyed;
            }
            else
            {
                alphaMode = AlphaMode.Opaque;
            }
            // Transparent color key
            key = array[offset];
        }
        int[] indices;
        if (format == ColorFormat.Secondary)
        {
            indices = [array[offset++] + (array[offset++] << 8), array[offset++] + (array[offset++] << 8)];
        }
        else
        {
            indices =
            [
                array[offset++] + (array[offset++] << 8),
                array[offset++] + (array[offset++] << 8),
                array[offset++] + (array[offset++] << 8),
                array[offset++] + (array[offset++] << 8),
                array[offset++] + (array[offset++] << 8),
                array[offset++] + (array[offset++] << 8)
            ];
        }

        // The low 6 bits of this 32-bit word are also the first rectangle's column (bits 0 to 2)
        // and row (bits 3 to 5).
        int packedCells = array[offset++] + (array[offset++] << 8) + (array[offset++] << 16) + (array[offset++] << 24);
        int cellX = packedCells & 7;
        int cellY = (packedCells & 56) >> 3;

        RectangleF[] uvRects = new RectangleF[5];
        // In eighths of the atlas, Opaque cells are 1 by 1, Blended cells are 1 wide by 2 tall,
        // and ColorKeyed cells are 2 by 2.
        int cellWidth = ((alphaMode == AlphaMode.Opaque || alphaMode == AlphaMode.Blended) ? 1 : 2);
        int cellHeight = ((alphaMode != AlphaMode.Opaque) ? 2 : 1);
        for (int j = 0; j < 5; j++)
        {
            // Rectangle j takes 6 bits starting at bit j * 6, so the five rectangles use bits 0 to
            // 29. For example, column 3 gives X = (3 / 8 * 255 + 0.5) / 256, about 0.3755, and
            // width 1 gives 0.125 - 0.0039 = 0.1211.
            int column = (packedCells & (7 << (j * 6))) >> (j * 6);
            int row = (packedCells & (7 << (j * 6 + 3))) >> (j * 6 + 3);
            uvRects[j] = new RectangleF((column / 8f * 255f + 0.5f) / 256f, (row / 8f * 255f + 0.5f) / 256f, cellWidth / 8f - 1f/256, cellHeight / 8f - 1f/256);
        }
        
        // The last two bytes read form a little-endian 16-bit id.
        int astId = array[offset++] + (array[offset++] << 8);
        
        return new SpriteFrame(id, format, values, indices, tint, blend, key, alphaMode, cellX, cellY, uvRects, astId);
    }
}
