/*
 * Reads an integer-to-integer map from a named resource file using the same steps as the entry
 * table: XOR-decode with the repeating eight-byte key, read the text line by line, and split on
 * spaces and tabs. Only lines with exactly two fields are used, and both fields are parsed as int.
 * A missing file or a bad number is logged at Fatal level and rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using static Fendavio.Utl;

internal sealed class IndexMapLoader : XorKeyBase {
	public static Dictionary<int, int> LoadIndexMap() {
		string path;
		if (!ResourcePathResolver.TryResolvePath(StringDecoder.LookupString(-1118843196), out path)) {
			Logger.GetInstance().Write(Logger.LogLevel.Fatal, StringDecoder.LookupString(-1118843177), string.Format(StringDecoder.LookupString(-1118843466), StringDecoder.LookupString(-1118843196)), StringDecoder.LookupString(-1118844239), StringDecoder.LookupString(-1118843176), 19);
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
					// Lines with one field, or with three or more, are skipped silently.
					if (fields.Length != 2) {
						continue;
					}
					key = int.Parse(fields[0]);
					value = int.Parse(fields[1]);
				} catch (Exception exception) {
					Logger.GetInstance().Write(Logger.LogLevel.Fatal, StringDecoder.LookupString(-1118834327), string.Format(StringDecoder.LookupString(-1118842915), StringDecoder.LookupString(-1118843196)), StringDecoder.LookupString(-1118844239), StringDecoder.LookupString(-1118843176), 61);
					Logger.GetInstance().Write(Logger.LogLevel.Fatal, StringDecoder.LookupString(-1118834327), exception.ToString(), StringDecoder.LookupString(-1118844239), StringDecoder.LookupString(-1118843176), 62);
					throw;
				}
				// A repeated key throws ArgumentException and aborts the whole load, whereas the
				// offset map keeps the last value instead.
				dictionary.Add(key, value);
			}
		}
		return dictionary;
	}
}
