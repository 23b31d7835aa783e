using System.Collections.Generic;
using System.IO;
using Fendavio;

internal sealed class MeshPartTableLoader
{
    /// <summary>
    /// Reads the mesh-part table: an entry count, then 4-byte (key, offset) pairs, then per-key
    /// records of 16-bit values gated by bit masks.
    /// </summary>
    internal static Dictionary<int, ConfigSnapshot> LoadMeshParts()
    {
        if (!ResourcePathResolver.TryResolvePath(StringDecoder.LookupString(-1118834512), out string path))
        {
            Logger.GetInstance().Write(Logger.LogLevel.Fatal, StringDecoder.LookupString(-1118834547), string.Format(StringDecoder.LookupString(-1118843466), StringDecoder.LookupString(-1118834512)), StringDecoder.LookupString(-1118844239), StringDecoder.LookupString(-1118834530), 24);
            throw new FileNotFoundException();
        }

        byte[] array = File.ReadAllBytes(path);
        Dictionary<int, ConfigSnapshot> dictionary = new Dictionary<int, ConfigSnapshot>();

        // The entry count is a little-endian 16-bit value at byte 0; entries begin at byte 8.
        int num = (array[1] << 8) + array[0];
        // Record data starts right after the 4-byte entries, and stored offsets count 16-bit
        // words: e.g. 10 entries and word offset 3 give 8 + 40 + 6 = 54.
        int num4 = 8 + (num * 4);
        int pos = 8;
        SortedDictionary<int, int> allKIsAndTheirArrayPositions = new SortedDictionary<int, int>();
        Dictionary<int, int> dictionary2 = new Dictionary<int, int>();
        for (int i = 0; i < num; i++)
        {
            // Index of animation
            int num5 = array[pos++] + (array[pos++] << 8);
            // Key 10021 is remapped to 7717; if 7717 also appears, Add throws on the duplicate
            // key.
            if (num5 is 10021)
                num5 = 7717;
            allKIsAndTheirArrayPositions.Add(num5, num4 + ((array[pos++] + (array[pos++] << 8)) * 2));
        }
        int num6 = 0;
        int num8 = 0;
        // dictionary2 records each record's length as the gap to the next offset in ascending key
        // order; the last runs to the end of the file. It is not read afterwards.
        foreach (KeyValuePair<int, int> keyValuePair in allKIsAndTheirArrayPositions)
        {
            dictionary2.Add(num6, keyValuePair.Value - num6);
            num6 = keyValuePair.Value;
            num8++;
        }
        dictionary2.Add(num6, array.Length - num6);
        foreach (KeyValuePair<int, int> keyValuePair in allKIsAndTheirArrayPositions)
        {
            ConfigSnapshot.ConfigBuilder builder = new ConfigSnapshot.ConfigBuilder();
            int num9 = array[keyValuePair.Value + 3];
            // Only records whose fourth byte is 16, 32 or 48 carry values; others yield an empty
            // snapshot.
            if (num9 is 16 or 32 or 48)
            {
                // Position of frames
                int num10 = 0;
                // Each set bit of byte 0 consumes the next 16-bit value, stored under format bit
                // << 8; byte 1 bits follow unshifted, so values appear in this bit order.
                for (int j = 1; j <= 128; j <<= 1)
                {
                    if ((array[keyValuePair.Value] & j) == j)
                    {
                        builder.Set((ConfigSnapshot.ConfigFormat)(j << 8), (array[keyValuePair.Value + 4 + (num10 * 2) + 1] << 8) +
                                                 array[keyValuePair.Value + 4 + (num10 * 2)]);
                        num10++;
                    }
                }
                for (int k = 1; k <= 128; k <<= 1)
                {
                    if ((array[keyValuePair.Value + 1] & k) == k)
                    {
                        builder.Set((ConfigSnapshot.ConfigFormat)k, (array[keyValuePair.Value + 4 + (num10 * 2) + 1] << 8) +
                                           array[keyValuePair.Value + 4 + (num10 * 2)]);
                        num10++;
                    }
                }
                // A third-byte value of 2 adds one trailing value under format 65536, after all
                // masked values.
                if (array[keyValuePair.Value + 2] == 2)
                {
                    builder.Set((ConfigSnapshot.ConfigFormat)65536, (array[keyValuePair.Value + 4 + (num10 * 2) + 1] << 8) +
                                           array[keyValuePair.Value + 4 + (num10 * 2)]);
                    num10++;
                }
            }
            dictionary.Add(keyValuePair.Key, new ConfigSnapshot(builder));
        }
        return dictionary;
    }
}
