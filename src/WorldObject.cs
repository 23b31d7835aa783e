using OpenTK;

public sealed partial class WorldObject : IdentifiedItem
{
    public readonly int Id3;
    public readonly int Variant;
    public readonly SpriteFrame Model;
    public readonly int StartBone;
    public readonly int EndBone;
    public readonly WorldObject.PartKind PrimaryKind;
    public readonly WorldObject.PartKind SecondaryKind;
    public readonly WorldObject.PartShape Shape;
    public readonly Vector3 Position;
    public readonly Vector3 Direction;
    public readonly float Radius;
    public readonly int Height;
    public readonly int Depth;
    public readonly int Flags;
    public readonly int SpawnFrame;
    public readonly int StepCount;
    public readonly float Scale;
    public readonly int SoundId;

    public WorldObject(int id, SpriteFrame model, int variant, int startBone, WorldObject.PartKind primaryKind, Vector3 position, WorldObject.PartShape shape, float radius, int endBone, WorldObject.PartKind secondaryKind, Vector3 direction, int spawnFrame, int height, int flags, int depth, int stepCount, float scale, int soundId)
        : base(id, null, null)
    {
        // Id3 holds the same id that is passed to the base constructor.
        Id3 = id;
        Model = model;
        Variant = variant;
        StartBone = startBone;
        EndBone = endBone;
        PrimaryKind = primaryKind;
        SecondaryKind = secondaryKind;
        Position = position;
        Direction = direction;
        Shape = shape;
        Flags = flags;
        // The stored radius is the given value divided by 20, so an input of 100 is kept as 5.
        Radius = radius / 20f;
        Height = height;
        Depth = depth;
        SpawnFrame = spawnFrame;
        StepCount = stepCount;
        Scale = scale;
        SoundId = soundId;
    }

    public static WorldObject CreateFromId(int id)
    {
        // The material must supply at least three values, or the position read below fails.
        SpriteFrame frame = MaterialLoader.LoadMaterial(id);
        // Builds an object straight from a material number: the id is offset by 1000, the position
        // comes from the frame's first three values, the step count from its phase, and the sound
        // id is 65535 (none).
        return new WorldObject(1000 + id, frame, 0, 0, WorldObject.PartKind.Material, new Vector3(frame.Values[0], frame.Values[1], frame.Values[2]), WorldObject.PartShape.Billboard, 0f, 0, WorldObject.PartKind.Material, Vector3.Zero, 0, 0, 0, 0, frame.Phase, 0f, 65535);
    }
}
