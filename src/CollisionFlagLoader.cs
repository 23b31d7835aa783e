/*
 * Loads a collision file by id into a fixed array of 4,194,304 flags, eight per input byte. A path
 * that does not resolve is logged as fatal and throws FileNotFoundException.
 */
using System.IO;
using Fendavio;

internal sealed class CollisionFlagLoader
{
    internal static bool[] LoadCollisionFlags(int id)
    {
        if (!ResourcePathResolver.ResolveIndexedPath(id, ResourcePathResolver.PathKind.Collision, out string path))
        {
            Logger.GetInstance().Write(Logger.LogLevel.Fatal, StringDecoder.LookupString(-1118833879), string.Format(StringDecoder.LookupString(-1118833862), id.ToString()), StringDecoder.LookupString(-1118844239), StringDecoder.LookupString(-1118833675), 18);
            throw new FileNotFoundException();
        }

        byte[] array = File.ReadAllBytes(path);
        bool[] flags = new bool[4194304];

        // Byte n fills flags 8n through 8n + 7, with bit pairs swapped: bits 0x02 and 0x01 go to
        // flags 0 and 1, and bits 0x80 and 0x40 go to flags 6 and 7. The input is read in 256-byte
        // blocks, so its length must be a multiple of 256 and at most 524,288 bytes.
        for (int i = 0; i < array.Length; i += 256)
        {
            for (int b = 0; b < 256; b++)
            {
                flags[(i * 8) + (b * 8) + 6] = ((array[i + b] & 128) == 128);
                flags[(i * 8) + (b * 8) + 7] = ((array[i + b] & 64) == 64);
                flags[(i * 8) + (b * 8) + 4] = ((array[i + b] & 32) == 32);
                flags[(i * 8) + (b * 8) + 5] = ((array[i + b] & 16) == 16);
                flags[(i * 8) + (b * 8) + 2] = ((array[i + b] & 8) == 8);
                flags[(i * 8) + (b * 8) + 3] = ((array[i + b] & 4) == 4);
                flags[(i * 8) + (b * 8)] = ((array[i + b] & 2) == 2);
                flags[(i * 8) + (b * 8) + 1] = ((array[i + b] & 1) == 1);
            }
        }
        return flags;
    }
}
