/*
 * Builds fixed animation data: a spawn lookup table and frame sets that each wrap one world-object
 * part with its sprite frame. CreateIdleFrames sizes its part and its set from a loaded material's
 * phase. CreateWalkFrames builds a blended effect part whose five texture rectangles come from
 * CreateUvRects, which unpacks 3-bit cell coordinates from one packed integer.
 */
using System.Collections.Generic;
using System.Drawing;
using OpenTK;
using OpenTK.Graphics;

internal sealed class SpawnTables {
	/// <summary>
	/// Each call builds a new dictionary, so a caller can change its copy without affecting other
	/// callers.
	/// </summary>
	public static Dictionary<int, SpawnEntry> CreateSpawnTable() {
		return new Dictionary<int, SpawnEntry>() {
			{ 10640, new SpawnEntry(10) }, { 10641, new SpawnEntry(10) }, { 10642, new SpawnEntry(9) },
			{ 10660, new SpawnEntry(11) }, { 10661, new SpawnEntry(11) }, { 10662, new SpawnEntry(12) },
			{ 10680, new SpawnEntry(10) }, { 10681, new SpawnEntry(10) }, { 10682, new SpawnEntry(9) },
			{ 12640, new SpawnEntry(10) }, { 12641, new SpawnEntry(10) }, { 12642, new SpawnEntry(9) },
			{ 12660, new SpawnEntry(11) }, { 12661, new SpawnEntry(11) }, { 12662, new SpawnEntry(12) },
			{ 12680, new SpawnEntry(10) }, { 12681, new SpawnEntry(10) }, { 12682, new SpawnEntry(9) }
		};
	}
}

/// <summary>
/// A frame set is identified only by its id; the base item gets a null code and a null mesh.
/// </summary>
public sealed class FrameSet :IdentifiedItem {
	public readonly int Id2;
	public readonly WorldObject[] Frames;
	public readonly int StartFrame;
	public readonly int FrameCount;

	public FrameSet(int id, WorldObject[] frames, int startFrame, int frameCount)
		:base(id, null, null) {
		// Id2 always equals the id passed to the base, and ToString formats this copy.
		this.Id2 = id;
		this.Frames = frames;
		this.StartFrame = startFrame;
		this.FrameCount = frameCount;
	}

	public override string ToString() {
		return string.Format(StringDecoder.LookupString(-1118840850), this.Id2.ToString(StringDecoder.LookupString(-1118842173)));
	}

	public static FrameSet CreateIdleFrames() {
		// The material's Phase sets the frame count: both the part and the returned set use Phase
		// + 1.
		SpriteFrame material = MaterialLoader.LoadMaterial(2);
		SpriteFrame frame = new SpriteFrame(1002, ColorFormat.Primary
			, new float[] { 0f, 0f, 0f, 1f, 0f, 0f, 2f, 0.5f, 6f, 0f, 0f, 28f, 7f, 1f, 0f, 1f, 0f }
			, new int[] { 4, 0, 0, 3, 0, 0 }
			, new Color4(1f, 0.5450981f, 0.6f, 0.2039216f), default(Color4)
			, 4, AlphaMode.Opaque, 3, 0
			, new RectangleF[] {
				new RectangleF(0.001953125f, 0.37548828f, 0.12109375f, 0.12109375f),
				new RectangleF(0.001953125f, 0.37548828f, 0.12109375f, 0.12109375f),
				new RectangleF(0.001953125f, 0.37548828f, 0.12109375f, 0.12109375f),
				new RectangleF(0.001953125f, 0.001953125f, 0.12109375f, 0.12109375f),
				new RectangleF(0.001953125f, 0.001953125f, 0.12109375f, 0.12109375f) }
			, 64100);
		WorldObject part = new WorldObject(1002, frame, 0, 0, WorldObject.PartKind.Body
			, new Vector3(15f, 21.5f, 0f), WorldObject.PartShape.Billboard, 0f, 0
			, WorldObject.PartKind.Body, Vector3.Zero, 14, 0, 0, 0, material.Phase + 1, -180f, 3077);
		return new FrameSet(1002, new WorldObject[] { part }, 0, material.Phase + 1);
	}

	public static FrameSet CreateWalkFrames() {
		SpriteFrame baseFrame = new SpriteFrame(1003, ColorFormat.Primary
			, new float[] { 0f, 0f, 0f, 1f, 0f, 0f, 2f, 0.5f, 6f, 0f, 0f, 28f, 7f, 1f, 0f, 1f, 0f }
			, new int[] { 4, 0, 0, 3, 0, 0 }
			, new Color4(1f, 0.5450981f, 0.6f, 0.2039216f), default(Color4)
			, 4, AlphaMode.Opaque, 3, 0
			, new RectangleF[] {
				new RectangleF(0.001953125f, 0.37548828f, 0.12109375f, 0.12109375f),
				new RectangleF(0.001953125f, 0.37548828f, 0.12109375f, 0.12109375f),
				new RectangleF(0.001953125f, 0.37548828f, 0.12109375f, 0.12109375f),
				new RectangleF(0.001953125f, 0.001953125f, 0.12109375f, 0.12109375f),
				new RectangleF(0.001953125f, 0.001953125f, 0.12109375f, 0.12109375f) }
			, 64100);
		new WorldObject(1003, baseFrame, 0, 0, WorldObject.PartKind.Body
			, new Vector3(15f, 21.5f, 0f), WorldObject.PartShape.Billboard, 0f, 0
			, WorldObject.PartKind.Body, Vector3.Zero, 14, 0, 0, 0, baseFrame.Phase + 1, 0f, 3077);
		// The walk effect uses blended alpha and white colours, and its five UV rectangles are
		// unpacked from the packed integer rather than written out.
		SpriteFrame frame = new SpriteFrame(1003, ColorFormat.Secondary
			, new float[] { 0f, 0f, 0f, 0f, 0f, 0f, 2f, 2f, 0.5f, 8f, 8f, 8f, 5f }
			, new int[] { 4, 0, 0, 0, 0, 0 }
			, new Color4(1f, 1f, 1f, 1f), new Color4(1f, 1f, 1f, 1f)
			, 4, AlphaMode.Blended, 0, 0
			, CreateUvRects(794688, AlphaMode.Blended)
			, 64100);
		WorldObject part = new WorldObject(1003, frame, 0, 0, WorldObject.PartKind.None
			, new Vector3(0f, 0f, 0f), WorldObject.PartShape.Billboard, 0f, 0
			, WorldObject.PartKind.Effect, Vector3.Zero, 20, 0, 0, 0, 11, 0f, 1541);
		// The returned set starts at frame 0 and spans 11 frames, matching the 11 given to the
		// part above.
		return new FrameSet(1003, new WorldObject[] { part }, 0, 11);
	}

	private static RectangleF[] CreateUvRects(int packedCells, AlphaMode mode) {
		// Cell size depends on the mode: Opaque is 1 by 1 cell, Blended is 1 wide by 2 high, and
		// any other mode is 2 by 2.
		int width = mode == AlphaMode.Opaque || mode == AlphaMode.Blended ? 1 : 2;
		int height = mode == AlphaMode.Opaque ? 1 : 2;
		RectangleF[] rects = new RectangleF[5];
		for (int i = 0; i < 5; i++) {
			// Each rectangle reads two 3-bit fields, x then y, so rectangle i uses bits 6i to 6i+5
			// and the five rectangles cover the low 30 bits.
			int xShift = i * 2 * 3;
			int yShift = (i * 2 + 1) * 3;
			int cellX = (packedCells & (7 << xShift)) >> xShift;
			int cellY = (packedCells & (7 << yShift)) >> yShift;
			// A cell index is scaled to a 256-pixel texture with a half-pixel offset, and one
			// pixel is taken off the size; for example cellX 2 gives (2/8*255+0.5)/256 ≈ 0.251,
			// cellX 0 gives 0.001953125, and width 1 gives 0.12109375.
			rects[i] = new RectangleF((cellX / 8f * 255f + 0.5f) / 256f, (cellY / 8f * 255f + 0.5f) / 256f
				, width / 8f - 0.00390625f, height / 8f - 0.00390625f);
		}
		return rects;
	}
}
