/*
 * Loads one table file, found by a looked-up name, into a dictionary from entry key to
 * ConfigSnapshot. The header holds an entry count at byte 0 and an index from byte 8 with 4-byte
 * entries, each a key and an offset counted in 2-byte units past the index. For each record, bytes
 * 0 and 1 are bit masks, byte 2 is a flag and byte 3 a kind. Records of kind 16, 32 or 48 take one
 * 16-bit value per set bit, starting at byte 4. Records of any other kind get an empty snapshot.
 */
using System.Collections.Generic;
using System.IO;
using Fendavio;

internal sealed class MeshPartTableLoader
{
    internal static Dictionary<int, ConfigSnapshot> LoadMeshParts()
    {
        if (!ResourcePathResolver.TryResolvePath(StringDecoder.LookupString(-1118834512), out string path))
        {
            Logger.GetInstance().Write(Logger.LogLevel.Fatal, StringDecoder.LookupString(-1118834547), string.Format(StringDecoder.LookupString(-1118843466), StringDecoder.LookupString(-1118834512)), StringDecoder.LookupString(-1118844239), StringDecoder.LookupString(-1118834530), 24);
            throw new FileNotFoundException();
        }

        byte[] array = File.ReadAllBytes(path);
        Dictionary<int, ConfigSnapshot> dictionary = new Dictionary<int, ConfigSnapshot>();

        int entryCount = (array[1] << 8) + array[0];
        // For example, with 10 entries the data starts at 8 + 40 = 48, and an offset word of 5
        // points to byte 58.
        int dataStart = 8 + (entryCount * 4);
        int pos = 8;
        // Being sorted means both loops below walk the records in ascending key order.
        SortedDictionary<int, int> recordOffsets = new SortedDictionary<int, int>();
        Dictionary<int, int> recordLengths = new Dictionary<int, int>();
        for (int i = 0; i < entryCount; i++)
        {
            // Index of animation
            int key = array[pos++] + (array[pos++] << 8);
            // This key is remapped before it is stored. If the file already contains the target
            // key, Add throws.
            if (key is 10021)
                key = 7717;
            recordOffsets.Add(key, dataStart + ((array[pos++] + (array[pos++] << 8)) * 2));
        }
        int previousOffset = 0;
        int recordCount = 0;
        // recordLengths records each record's length as the gap to the next offset in ascending key
        // order; the last runs to the end of the file. It is not read afterwards.
        foreach (KeyValuePair<int, int> keyValuePair in recordOffsets)
        {
            // The first length is stored under offset 0. Two records that share an offset would
            // throw on Add.
            recordLengths.Add(previousOffset, keyValuePair.Value - previousOffset);
            previousOffset = keyValuePair.Value;
            recordCount++;
        }
        recordLengths.Add(previousOffset, array.Length - previousOffset);
        foreach (KeyValuePair<int, int> keyValuePair in recordOffsets)
        {
            ConfigSnapshot.ConfigBuilder builder = new ConfigSnapshot.ConfigBuilder();
            int recordKind = array[keyValuePair.Value + 3];
            if (recordKind is 16 or 32 or 48)
            {
                // Position of frames
                int valueIndex = 0;
                // Byte 0's bit j maps to format j << 8 (256 to 32,768), and byte 1's bit k maps to
                // format k (1 to 128), with values taken in that order. For example, byte 0 = 0x05
                // and byte 1 = 0x02 give 256 from +4, 1024 from +6 and 2 from +8.
                for (int j = 1; j <= 128; j <<= 1)
                {
                    if ((array[keyValuePair.Value] & j) == j)
                    {
                        builder.Set((ConfigSnapshot.ConfigFormat)(j << 8), (array[keyValuePair.Value + 4 + (valueIndex * 2) + 1] << 8) +
                                                 array[keyValuePair.Value + 4 + (valueIndex * 2)]);
                        valueIndex++;
                    }
                }
                for (int k = 1; k <= 128; k <<= 1)
                {
                    if ((array[keyValuePair.Value + 1] & k) == k)
                    {
                        builder.Set((ConfigSnapshot.ConfigFormat)k, (array[keyValuePair.Value + 4 + (valueIndex * 2) + 1] << 8) +
                                           array[keyValuePair.Value + 4 + (valueIndex * 2)]);
                        valueIndex++;
                    }
                }
                // A flag of 2 adds format 65536 from the next value slot after any mask values.
                if (array[keyValuePair.Value + 2] == 2)
                {
                    builder.Set((ConfigSnapshot.ConfigFormat)65536, (array[keyValuePair.Value + 4 + (valueIndex * 2) + 1] << 8) +
                                           array[keyValuePair.Value + 4 + (valueIndex * 2)]);
                    valueIndex++;
                }
            }
            dictionary.Add(keyValuePair.Key, new ConfigSnapshot(builder));
        }
        return dictionary;
    }
}
