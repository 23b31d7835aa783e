/*
 * Turns a section file into a FrameSet. The file is found by id through ResolveIndexedPath, and a
 * small little-endian header gives the start frame, part count and frame count. A table of 4 bytes
 * per part is skipped, and then one fixed-size record per part is read into a WorldObject whose
 * material comes from MaterialLoader. Nothing checks the buffer length, so a short file ends in an
 * index or argument exception.
 */
using System;
using System.IO;
using static Fendavio.Utl;
using OpenTK;
using OpenTK.Graphics.OpenGL;

internal sealed class SectionReader {
	public static FrameSet LoadSection(int integerID) {
		byte[] array = null;
		try {
			string filePath;
			ResourcePathResolver.ResolveIndexedPath(integerID, ResourcePathResolver.PathKind.Section, out filePath);
			array = File.ReadAllBytes(filePath);
		} catch (FileNotFoundException) {
			Logger.GetInstance().Write(Logger.LogLevel.Fatal, StringDecoder.LookupString(-1118834419), string.Format(StringDecoder.LookupString(-1118834402), integerID.ToString()), StringDecoder.LookupString(-1118844239), StringDecoder.LookupString(-1118834231), 25);
			throw;
		}
		// The first four bytes are skipped. Each 16-bit field is the low byte plus the high byte
		// shifted by 8, which relies on left-to-right evaluation of offset++; bytes 0x34 and 0x12
		// give 0x1234, which is 4660.
		int offset = 4;
		int startFrame = array[offset++] + (array[offset++] << 8);
		// Two header bytes are read and discarded.
		_ = array[offset++];
		_ = array[offset++];
		int partCount = array[offset++] + (array[offset++] << 8);
		int frameCount = array[offset++] + (array[offset++] << 8);
		offset += 4 * partCount;
		WorldObject[] parts = new WorldObject[partCount];
		for (int j = 0; j < partCount; j++) {
			// Part records begin here, each 64 bytes long with three 2-byte gaps. The material id
			// is 32-bit little-endian, so a top byte of 0x80 or more makes it negative.
			int materialId = array[offset++] + (array[offset++] << 8) + (array[offset++] << 16) + (array[offset++] << 24);
			SpriteFrame modelData;
			try {
				modelData = MaterialLoader.LoadMaterial(materialId);
			} catch (FileNotFoundException) {
				Logger.GetInstance().Write(Logger.LogLevel.Fatal, StringDecoder.LookupString(-1118834279), string.Format(StringDecoder.LookupString(-1118834582), integerID.ToString()), StringDecoder.LookupString(-1118844239), StringDecoder.LookupString(-1118834231), 50);
				// A missing material falls back to material 500, and if that is missing too, the
				// exception leaves LoadSection.
				modelData = MaterialLoader.LoadMaterial(500);
			}
			int startBone = array[offset++] + (array[offset++] << 8);
			WorldObject.PartKind kind = (WorldObject.PartKind)(array[offset++] + (array[offset++] << 8));
			// The offset is moved forward inside the call, so the three floats come from
			// offset, offset+4 and offset+8; the next line then moves past the last one.
			Vector3 position = new Vector3(BitConverter.ToSingle(array, offset), BitConverter.ToSingle(array, offset += 4), BitConverter.ToSingle(array, offset += 4));
			offset += 4;
			WorldObject.PartShape shape = (WorldObject.PartShape)(array[offset++] + (array[offset++] << 8));
			offset += 2;
			float radius = BitConverter.ToSingle(array, offset);
			offset += 4;
			int endBone = array[offset++] + (array[offset++] << 8);
			WorldObject.PartKind secondaryKind = (WorldObject.PartKind)(array[offset++] + (array[offset++] << 8));
			// Uses the same three-float layout as position.
			Vector3 direction = new Vector3(BitConverter.ToSingle(array, offset), BitConverter.ToSingle(array, offset += 4), BitConverter.ToSingle(array, offset += 4));
			offset += 4;
			int spawnFrame = array[offset++] + (array[offset++] << 8);
			int height = array[offset++] + (array[offset++] << 8);
			int flags = array[offset++] + (array[offset++] << 8);
			int depth = array[offset++] + (array[offset++] << 8);
			int stepCount = array[offset++] + (array[offset++] << 8);
			offset += 2;
			float scale = BitConverter.ToSingle(array, offset);
			offset += 4;
			int soundId = array[offset++] + (array[offset++] << 8);
			offset += 2;
			parts[j] = new WorldObject(integerID, modelData, j, startBone, kind, position, shape, radius, endBone, secondaryKind, direction, spawnFrame, height, flags, depth, stepCount, scale, soundId);
		}
		return new FrameSet(integerID, parts, startFrame, frameCount);
	}
}
