/*
 * Represents one map sector: its world origin comes from its numeric id, and it keeps the objects
 * placed in it. AllocateObjects must run before SetObject, because the object array starts null.
 * SetObject both stores an object and sorts it, turning scene id 48015 into a Beacon and adding
 * other collidable objects to a list. The nested types describe sector objects, which take flags
 * from their model id, beacons, atlas-mapped terrain tiles and 80×80 prop squares.
 */
using System;
using System.Collections.Generic;
using OpenTK;

public sealed class MapSector
{
    public readonly int sectorId;
    public readonly Vector3 origin;

    public SectorObject[] slots = new SectorObject[256];
    private SectorObject[] objects;
    public List<SectorObject> collidables = new List<SectorObject>();
    public List<Beacon> beacons = new List<Beacon>();
    public List<PropSpawn> props = new List<PropSpawn>();
    public TextureTile[] tiles;

    public MapSector(int id)
    {
        sectorId = id;
        // The id's hundreds-and-thousands digits give X and its last two digits give Z. For
        // example, id 1234 gives (12·SectorSize, 0, 34·SectorSize).
        origin = new Vector3((id % 10000 / 100) * AppContext.WorldMap.SectorSize, 0.0f, (id % 100) * AppContext.WorldMap.SectorSize);
    }

    /// <summary>
    /// One shared generator picks a random starting frame for each animated object.
    /// </summary>
    private static System.Random random = new Random();

    public SectorObject[] GetObjects()
    {
        return objects;
    }

    private void SetObjects(SectorObject[] value)
    {
        objects = value;
    }

    /// <summary>
    /// Replaces any earlier array. The beacons and collidables lists are not cleared, so
    /// reallocating keeps their entries.
    /// </summary>
    public void AllocateObjects(int length)
    {
        SetObjects(new SectorObject[length]);
    }

    /// <summary>
    /// A beacon object is stored but never added to collidables, even if flagged as collidable.
    /// Setting the same object twice adds it to a list twice.
    /// </summary>
    public void SetObject(int index, SectorObject k)
    {
        GetObjects()[index] = k;

        if (k.Scene.Id == 48015)
            beacons.Add(new Beacon(k.sectorId, k.Placement));
        else if (k.isCollidable)
            collidables.Add(k);
    }

    public sealed class Beacon
    {
        public readonly int beaconId;
        public readonly SpatialState source;
        public readonly float falloff;
        public readonly float radius;
        public float phase;
        /// <summary>
        /// Falloff shrinks and radius grows with X scale; for example, Scale.X 2 gives falloff
        /// 0.000025 and radius 40000.
        /// </summary>
        public Beacon(int id, SpatialState placement)
        {
            float baseFalloff = 0.00005f;
            beaconId = id;
            falloff = baseFalloff / placement.Scale.X;
            source = placement;
            radius = placement.Scale.X * 20000.0f;
        }
    }

    public sealed class SectorObject : SceneObject
    {
        public readonly int sectorId;
        public readonly GeometryUtil.Camera identity;
        private int frameOffset;
        public bool isSpecial;
        public bool isCollidable;

        public SectorObject(int id, ModelHandle model, SpatialState placement) : base(model)
        {
            sectorId = id;
            Placement = placement;
            identity = GeometryUtil.Camera.Create(model.Mesh, Placement);
            // Special covers model ids 48000–48033 inclusive. In the collidable test, && binds
            // before ||, so it means 33325–33330, or 32937, or 33011.
            isSpecial = model.Id >= 48000 && !(model.Id > 48033);
            isCollidable = model.Id >= 33325 && model.Id <= 33330 || model.Id == 32937 || model.Id == 33011;

            // The frame offset falls in [0, frameCount).
            if (model.IsAnimated)
                frameOffset = MapSector.random.Next(model.Animation.GetFrameCount());
        }
    }

    public sealed class TextureTile
    {
        public readonly int tileId;
        public readonly int textureIndex;
        public readonly Vector3 center;
        public readonly Vector2[] uvs = new Vector2[4];
        public readonly Vector3[] corners;
        public float radiusSquared;

        public TextureTile(int id, int index, Vector3[] vertices)
        {
            tileId = id;
            textureIndex = index;
            corners = vertices;

            // The index maps to an 8×8 atlas of 0.125-wide cells, with columns from index%8 and
            // rows counted up from the bottom. For example, index 10 gives x 2 and y 6, so u
            // 0.25–0.375 and v 0.75–0.875.
            int x = index % 8;
            int y = 7 - index / 8;

            uvs[0] = new Vector2(x * 0.125f, (y + 1) * 0.125f);
            uvs[2] = new Vector2(x * 0.125f, y * 0.125f);
            uvs[3] = new Vector2((x + 1) * 0.125f, y * 0.125f);
            uvs[1] = new Vector2((x + 1) * 0.125f, (y + 1) * 0.125f);
            // The center is the midpoint of corners 0 and 3, lifted 1.4 on Y. radiusSquared is
            // measured from corner 0 to that lifted point, and corners needs at least four
            // entries.
            center = new Vector3((corners[0].X + corners[3].X) / 2, (corners[0].Y + corners[3].Y) / 2 + 1.4f, (corners[0].Z + corners[3].Z) / 2);
            radiusSquared = (corners[0] - center).LengthSquared;
        }
    }

    public sealed class PropSpawn
    {
        public readonly int id;
        public readonly byte kind;
        public readonly Vector3 anchor;
        public readonly Vector3[] corners = new Vector3[4];

        public static readonly float[] heightTable = new float[] { 0.0f, -5.0f, -16.0f, -9.0f, -60.0f, -30.0f, -50.0f, 12.0f, 6.0f };

        public PropSpawn(int spawnId, byte propKind, Vector3 corner)
        {
            id = spawnId;
            kind = propKind;

            // Spans an 80×80 square on X and Z from the given corner, all at the corner's Y, with
            // the anchor at its middle. For example, corner (100,5,200) gives anchor (140,5,240).
            anchor = new Vector3(corner.X + 40, corner.Y, corner.Z + 40);
            corners[0] = corner;
            corners[1] = new Vector3(corner.X, corner.Y, corner.Z + 80);
            corners[2] = new Vector3(corner.X + 80, corner.Y, corner.Z + 80);
            corners[3] = new Vector3(corner.X + 80, corner.Y, corner.Z);
        }
    }
}
