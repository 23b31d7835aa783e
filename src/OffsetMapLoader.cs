/*
 * Reads an integer-to-integer map the same way as the index map: XOR-decode with the repeating
 * eight-byte key, split on spaces and tabs, and take two int fields per used line. Here every
 * stored value is the file value plus 1000, and a repeated key replaces the earlier value instead
 * of failing. Resolution and parse failures are logged at Fatal level and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using static Fendavio.Utl;

internal sealed class OffsetMapLoader : XorKeyBase {
	public static Dictionary<int, int> LoadOffsetMap() {
		string path;
		if (!ResourcePathResolver.TryResolvePath(StringDecoder.LookupString(-1118834631), out path)) {
			Logger.GetInstance().Write(Logger.LogLevel.Fatal, StringDecoder.LookupString(-1118834667), string.Format(StringDecoder.LookupString(-1118844202), StringDecoder.LookupString(-1118834631)), StringDecoder.LookupString(-1118844239), StringDecoder.LookupString(-1118834458), 18);
			throw new FileNotFoundException();
		}
		byte[] array = File.ReadAllBytes(path);
		Dictionary<int, int> dictionary = new Dictionary<int, int>();
		for (int i = 0; i < array.Length; i++) {
			array[i] = (byte)(array[i] ^ XorKeyBase.XorKey[i & 7]);
		}
		char[] separator = new char[] {
			' ',
			'\t'
		};
		StreamReader streamReader = new StreamReader(new MemoryStream(array), Encoding.GetEncoding(StringDecoder.LookupString(-1118843567)));
		while (!streamReader.EndOfStream) {
			string line = streamReader.ReadLine();
			if (!string.IsNullOrEmpty(line)) {
				string[] fields = line.Split(separator, StringSplitOptions.RemoveEmptyEntries);
				int key;
				int value;
				try {
					// Lines with any other field count are skipped without logging.
					if (fields.Length != 2) {
						continue;
					}
					// A non-numeric or out-of-range field throws here and is logged and rethrown
					// by the handler below.
					key = int.Parse(fields[0]);
					value = int.Parse(fields[1]);
				} catch (Exception exception) {
					Logger.GetInstance().Write(Logger.LogLevel.Fatal, StringDecoder.LookupString(-1118843392), string.Format(StringDecoder.LookupString(-1118843375), StringDecoder.LookupString(-1118834631)), StringDecoder.LookupString(-1118844239), StringDecoder.LookupString(-1118834458), 60);
					Logger.GetInstance().Write(Logger.LogLevel.Fatal, StringDecoder.LookupString(-1118843392), exception.ToString(), StringDecoder.LookupString(-1118844239), StringDecoder.LookupString(-1118834458), 61);
					throw;
				}
				// For a file with "12 34" followed by "12 40", key 12 ends as 1040, because the
				// second line overwrites the earlier 1034.
				if (!dictionary.ContainsKey(key)) {
					dictionary.Add(key, value + 1000);
					continue;
				}
				dictionary[key] = value + 1000;
			}
		}
		return dictionary;
	}
}
