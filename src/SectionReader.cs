using System;
using System.IO;
using static Fendavio.Utl;
using OpenTK;
using OpenTK.Graphics.OpenGL;

internal sealed class SectionReader {
	/// <summary>
	/// Reads a binary section: a header with two 16-bit values and a part count, a block of 4 bytes
	/// per part that is skipped, then one fixed-size record per part. Multi-byte integers are
	/// little-endian.
	/// </summary>
	public static FrameSet LoadSection(int integerID) {
		byte[] array = null;
		try {
			string filePath;
			// The return value is ignored; an unresolved name leaves a null path, and ReadAllBytes
			// then throws an argument exception, not FileNotFoundException, so the handler below
			// does not catch it.
			ResourcePathResolver.ResolveIndexedPath(integerID, ResourcePathResolver.PathKind.表情リップシンク, out filePath);
			array = File.ReadAllBytes(filePath);
		} catch (FileNotFoundException) {
			Logger.GetInstance().Write(Logger.LogLevel.Fatal, StringDecoder.LookupString(-1118834419), string.Format(StringDecoder.LookupString(-1118834402), integerID.ToString()), StringDecoder.LookupString(-1118844239), StringDecoder.LookupString(-1118834231), 25);
			throw;
		}
		// The first 4 bytes are skipped; the header fields start at offset 4.
		int num = 4;
		int num2 = array[num++] + (array[num++] << 8);
		_ = array[num++];
		_ = array[num++];
		int num3 = array[num++] + (array[num++] << 8);
		int baseIndex = array[num++] + (array[num++] << 8);
		// Skips the 4-byte-per-part block that comes before the part records.
		num += 4 * num3;
		WorldObject[] array2 = new WorldObject[num3];
		for (int j = 0; j < num3; j++) {
			int num4 = array[num++] + (array[num++] << 8) + (array[num++] << 16) + (array[num++] << 24);
			SpriteFrame modelData;
			try {
				modelData = MaterialLoader.LoadMaterial(num4);
			} catch (FileNotFoundException) {
				Logger.GetInstance().Write(Logger.LogLevel.Fatal, StringDecoder.LookupString(-1118834279), string.Format(StringDecoder.LookupString(-1118834582), integerID.ToString()), StringDecoder.LookupString(-1118844239), StringDecoder.LookupString(-1118834231), 50);
				// A missing material falls back to material 500, so one missing file does not
				// abort the whole section.
				modelData = MaterialLoader.LoadMaterial(500);
			}
			int num5 = array[num++] + (array[num++] << 8);
			WorldObject.PartKind kind = (WorldObject.PartKind)(array[num++] + (array[num++] << 8));
			// The offset is moved forward inside the call, so the three floats come from num,
			// num+4 and num+8; the next line then moves past the last one.
			Vector3 parentOffset = new Vector3(BitConverter.ToSingle(array, num), BitConverter.ToSingle(array, num += 4), BitConverter.ToSingle(array, num += 4));
			num += 4;
			WorldObject.PartShape type = (WorldObject.PartShape)(array[num++] + (array[num++] << 8));
			num += 2;
			float fadeCoefficient = BitConverter.ToSingle(array, num);
			num += 4;
			int parentPartsIndex2 = array[num++] + (array[num++] << 8);
			WorldObject.PartKind parentKind = (WorldObject.PartKind)(array[num++] + (array[num++] << 8));
			Vector3 parentOffset2 = new Vector3(BitConverter.ToSingle(array, num), BitConverter.ToSingle(array, num += 4), BitConverter.ToSingle(array, num += 4));
			num += 4;
			int num6 = array[num++] + (array[num++] << 8);
			int num7 = array[num++] + (array[num++] << 8);
			int attributeA = array[num++] + (array[num++] << 8);
			int num8 = array[num++] + (array[num++] << 8);
			int attributeB = array[num++] + (array[num++] << 8);
			num += 2;
			float factor = BitConverter.ToSingle(array, num);
			num += 4;
			int num9 = array[num++] + (array[num++] << 8);
			num += 2;
			array2[j] = new WorldObject(integerID, modelData, j, num5, kind, parentOffset, type, fadeCoefficient, parentPartsIndex2, parentKind, parentOffset2, num6, num7, attributeA, num8, attributeB, factor, num9);
		}
		return new FrameSet(integerID, array2, num2, baseIndex);
	}
}
