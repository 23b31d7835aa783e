/*
 * Builds a map from entry id to FrameSet. A named resource file is located, every byte is XORed
 * with a repeating eight-byte key, and the result is read as text. Each line with exactly three
 * space- or tab-separated fields becomes an entry whose FrameSet comes from
 * SectionReader.LoadSection on the second field. AddBuiltInEntries then writes a fixed set of
 * pairs on top. A missing file or an unparsable number is logged at Fatal level and ends the load
 * with an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using static Fendavio.Utl;

internal sealed class EntryTableLoader : XorKeyBase {
	public static Dictionary<int, FrameSet> LoadEntries() {
		string path;
		// When the name resolves nowhere, the failure is logged and a FileNotFoundException with
		// no message is thrown, so the file is never opened.
		if (!ResourcePathResolver.TryResolvePath(StringDecoder.LookupString(-1118842989), out path)) {
			Logger.GetInstance().Write(Logger.LogLevel.Fatal, StringDecoder.LookupString(-1118843294), string.Format(StringDecoder.LookupString(-1118844202), StringDecoder.LookupString(-1118842989)), StringDecoder.LookupString(-1118844239), StringDecoder.LookupString(-1118843277), 19);
			throw new FileNotFoundException();
		}
		byte[] array = File.ReadAllBytes(path);
		Dictionary<int, FrameSet> dictionary = new Dictionary<int, FrameSet>();
		// i & 7 cycles the key index through 0..7, so byte 9 is XORed with XorKey[1], and the key
		// needs at least eight entries. The buffer is decoded in place before any text is read
		// from it.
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
				// RemoveEmptyEntries treats runs of spaces and tabs as one separator, so "5  7\t9"
				// still gives three fields.
				string[] fields = line.Split(separator, StringSplitOptions.RemoveEmptyEntries);
				int entryId;
				int sectionId;
				try {
					// Lines with any other field count are skipped without logging. The third
					// field is only counted and is never parsed.
					if (fields.Length != 3) {
						continue;
					}
					entryId = int.Parse(fields[0]);
					sectionId = int.Parse(fields[1]);
				} catch (Exception exception) {
					Logger.GetInstance().Write(Logger.LogLevel.Fatal, StringDecoder.LookupString(-1118843392), string.Format(StringDecoder.LookupString(-1118843375), StringDecoder.LookupString(-1118842989)), StringDecoder.LookupString(-1118844239), StringDecoder.LookupString(-1118843277), 61);
					Logger.GetInstance().Write(Logger.LogLevel.Fatal, StringDecoder.LookupString(-1118843392), exception.ToString(), StringDecoder.LookupString(-1118844239), StringDecoder.LookupString(-1118843277), 62);
					throw;
				}
				FrameSet frameSet = SectionReader.LoadSection(sectionId);
				// A repeated entry id in the file makes Add throw ArgumentException, which is not
				// caught here. Exceptions from LoadSection also pass straight out.
				dictionary.Add(entryId, frameSet);
			}
		}
		// This runs after the whole file is read, so the indexer writes in it override file rows
		// that have the same keys.
		AddBuiltInEntries(dictionary);
		return dictionary;
	}
	private static void AddBuiltInEntries(Dictionary<int, FrameSet> dictionary) {
		// Indexer assignment replaces any file entry for these six keys instead of failing.
		dictionary[10660] = SectionReader.LoadSection(291);
		dictionary[10661] = SectionReader.LoadSection(292);
		dictionary[10662] = SectionReader.LoadSection(293);
		dictionary[12660] = SectionReader.LoadSection(791);
		dictionary[12661] = SectionReader.LoadSection(792);
		dictionary[12662] = SectionReader.LoadSection(793);
		// From here on Add is used outside any try, so a key already read from the file makes
		// LoadEntries throw ArgumentException. These two entries come from FrameSet factory
		// methods rather than from section files.
		dictionary.Add(4560, FrameSet.CreateIdleFrames());
		dictionary.Add(3360, FrameSet.CreateWalkFrames());
		dictionary.Add(10724, SectionReader.LoadSection(100));
		dictionary.Add(12724, SectionReader.LoadSection(600));
		dictionary.Add(10653, SectionReader.LoadSection(54));
		dictionary.Add(10673, SectionReader.LoadSection(64));
		dictionary.Add(10693, SectionReader.LoadSection(74));
		dictionary.Add(12653, SectionReader.LoadSection(554));
		dictionary.Add(12673, SectionReader.LoadSection(564));
		dictionary.Add(12693, SectionReader.LoadSection(574));
		dictionary.Add(2260, SectionReader.LoadSection(252));
		dictionary.Add(2560, SectionReader.LoadSection(253));
		dictionary.Add(5960, SectionReader.LoadSection(254));
		dictionary.Add(6860, SectionReader.LoadSection(255));
		dictionary.Add(6960, SectionReader.LoadSection(256));
		dictionary.Add(7560, SectionReader.LoadSection(257));
		dictionary.Add(9060, SectionReader.LoadSection(258));
		dictionary.Add(14260, SectionReader.LoadSection(260));
		dictionary.Add(9160, SectionReader.LoadSection(300));
		dictionary.Add(9460, SectionReader.LoadSection(303));
		dictionary.Add(8660, SectionReader.LoadSection(305));
		dictionary.Add(8760, SectionReader.LoadSection(307));
		dictionary.Add(14160, SectionReader.LoadSection(309));
		dictionary.Add(9560, SectionReader.LoadSection(311));
		dictionary.Add(9760, SectionReader.LoadSection(312));
		// Any exception inside this block, such as a duplicate key or a missing section file, is
		// swallowed. Pairs added before the failing call stay, and the rest of the block is
		// skipped.
		try {
			// Key 16403 is dropped whether or not it came from the file, and none of the additions
			// below put it back.
			if (dictionary.ContainsKey(16403)) {
				dictionary.Remove(16403);
			}
			dictionary.Add(15360, SectionReader.LoadSection(349));
			dictionary.Add(16960, SectionReader.LoadSection(466));
			dictionary.Add(17960, SectionReader.LoadSection(475));
			dictionary.Add(14860, SectionReader.LoadSection(484));
			dictionary.Add(17760, SectionReader.LoadSection(489));
			dictionary.Add(17761, SectionReader.LoadSection(490));
			dictionary.Add(19060, SectionReader.LoadSection(494));
			dictionary.Add(17102, SectionReader.LoadSection(392));
			dictionary.Add(17110, SectionReader.LoadSection(393));
			dictionary.Add(17125, SectionReader.LoadSection(394));
			dictionary.Add(17360, SectionReader.LoadSection(451));
			dictionary.Add(17325, SectionReader.LoadSection(453));
			dictionary.Add(17361, SectionReader.LoadSection(454));
			dictionary.Add(17410, SectionReader.LoadSection(455));
			dictionary.Add(17460, SectionReader.LoadSection(456));
			dictionary.Add(17425, SectionReader.LoadSection(458));
			dictionary.Add(17402, SectionReader.LoadSection(459));
			dictionary.Add(17510, SectionReader.LoadSection(461));
			dictionary.Add(17560, SectionReader.LoadSection(462));
			dictionary.Add(17525, SectionReader.LoadSection(464));
		} catch (Exception) {
		}
	}
}
