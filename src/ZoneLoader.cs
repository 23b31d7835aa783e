/*
 * Loads a zone file by id into a MapSector. It reads 256 block slots on a 16 by 16 grid, up to 128
 * placed objects, prop spawns from 4-bit codes, and textured quads, each from fixed offsets in the
 * file. Object and block ids are baseId plus their index. A path that does not resolve logs a
 * warning, sets sector to null and returns false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Fendavio;
using OpenTK;

internal sealed class ZoneLoader
{
    /// <summary>
    /// Maps a slot's rotation byte to Y degrees. Any byte other than 0, 64, 128 or 192 throws
    /// KeyNotFoundException when the slot is built.
    /// </summary>
    private static readonly Dictionary<int, float> rotationAngles;

    static ZoneLoader()
    {
        rotationAngles = new Dictionary<int, float>
        {
            { 0, 0f },
            { 64, -90f },
            { 128, -180f },
            { 192, -270f }
        };
    }

    internal static bool LoadZone(int id, out MapSector sector, bool preload)
    {
        if (!ResourcePathResolver.ResolveIndexedPath(id, ResourcePathResolver.PathKind.Zone, out string path))
        {
            Logger.GetInstance().Write(Logger.LogLevel.Warning, StringDecoder.LookupString(-1118833787), string.Format(StringDecoder.LookupString(-1118833770), id.ToString()), StringDecoder.LookupString(-1118834111), StringDecoder.LookupString(-1118834093), 36);
            sector = null;
            return false;
        }

        byte[] array = File.ReadAllBytes(path);
        sector = new MapSector(id);

        int baseId = id * 1000;
        // The hundreds digits of the id give X and the last two digits give Z. For example, id
        // 1234 gives an origin of (12, 34) times SectorSize and a baseId of 1234000.
        Vector2 sectorOrigin = new Vector2(id % 10000 / 100 * AppContext.WorldMap.SectorSize, id % 100 * AppContext.WorldMap.SectorSize);
        // Block info
        int i = 16;
        // Slot records are 4 bytes each from byte 16: a 16-bit model id, then a rotation byte at
        // +3. Slots are 40 units apart and centred, so slot 17 sits at origin + 60 in both X and
        // Z.
        for (int slot = 0; slot < 256; slot++)
        {
            if (ResourceCache.TryGetModel((array[i + 1] << 8) + array[i], out ModelHandle handle, preload))
            {
                SpatialState item = new SpatialState
                {
                    Position = new Vector3(sectorOrigin.X + (40 * (slot % 16)) + 20f, 0f, sectorOrigin.Y + (40 * (slot / 16)) + 20f),
                    Velocity = new Vector3(0f, rotationAngles[array[i + 3]], 0f)
                };
                // Slots whose model is not found are left unset.
                sector.slots[slot] = new MapSector.SectorObject(baseId + slot, handle, item);
            }
            i += 4;
        }

        // Object model ids are 4 bytes apart from byte 5392. Their count comes from byte 12 and is
        // limited to 128.
        i = 5392;
        int objectCount = array[12];
        if (objectCount > 128)
            throw new IndexOutOfRangeException();
        sector.AllocateObjects(objectCount);
        for (int j = 0; j < objectCount; j++)
        {
            int modelId = (array[i + 1] << 8) + array[i];

            if (ResourceCache.TryGetModel(modelId, out ModelHandle handle, preload) && handle != null)
            {
                SpatialState item = new SpatialState();
                for (int k = 0; k < 3; k++)
                {
                    int tableOffset = (j * 12) + (k * 4);
                    // Position, rotation and scale come from three tables that share the
                    // per-object offset j * 12 + k * 4. For example, j = 2 and k = 1 gives 28.
                    item.Position[k] = BitConverter.ToSingle(array, 9488 + tableOffset);
                    item.Velocity[k] = BitConverter.ToSingle(array, 21776 + tableOffset);
                    item.Scale[k] = BitConverter.ToSingle(array, 34064 + tableOffset);
                }
                // The Y rotation is negated, and positions are shifted by 40 in X and Z, unlike
                // the 20-unit offset used for slots.
                item.Velocity.Y = -item.Velocity.Y;
                item.Position += new Vector3(40f, 0f, 40f);
                sector.SetObject(j, new MapSector.SectorObject(baseId + j, handle, item));
            }
            else
            {
                // An object whose model is not found is logged and its index is left unset.
                Logger.GetInstance().Write(Logger.LogLevel.Warning, StringDecoder.LookupString(-1118833949), string.Format(StringDecoder.LookupString(-1118833932), j.ToString(), modelId.ToString()), StringDecoder.LookupString(-1118834111), StringDecoder.LookupString(-1118834093), 95);
            }
            i += 4;
        }

        i = 46352;
        // Each of the 32 bytes at 46352 holds two 4-bit codes for neighbouring cells of an 8 by 8
        // grid spaced 80 units apart. For example, l = 5 gives cell 10 at X 2, Z 1, and its high
        // nibble covers X 3. Codes 1 to 8 spawn a prop, 0 means empty, and 9 to 15 are logged.
        for (int l = 0; l < 32; l++)
        {
            int cell = l * 2;
            int cellX = cell % 8;
            int cellZ = cell / 8;
            byte b = (byte)(array[i + l] & 15);
            if (b is >= 1 and <= 8)
            {
                sector.props.Add(new MapSector.PropSpawn(baseId + cell, b, new Vector3(sectorOrigin.X + (cellX * 80), MapSector.PropSpawn.heightTable[b], sectorOrigin.Y + (cellZ * 80))));
            }
            else if (b != 0)
            {
                Logger.GetInstance().Write(Logger.LogLevel.Warning, StringDecoder.LookupString(-1118834045), string.Format(StringDecoder.LookupString(-1118834028), (baseId + cell).ToString(), b.ToString()), StringDecoder.LookupString(-1118834111), StringDecoder.LookupString(-1118834093), 114);
            }
            b = (byte)((array[i + l] & 240) >> 4);
            if (b is >= 1 and <= 8)
            {
                cellX++;
                sector.props.Add(new MapSector.PropSpawn(baseId + cell + 1, b, new Vector3(sectorOrigin.X + (cellX * 80), MapSector.PropSpawn.heightTable[b], sectorOrigin.Y + (cellZ * 80))));
            }
            else if (b != 0)
            {
                Logger.GetInstance().Write(Logger.LogLevel.Warning, StringDecoder.LookupString(-1118833351), string.Format(StringDecoder.LookupString(-1118834028), (baseId + cell + 1).ToString(), b.ToString()), StringDecoder.LookupString(-1118834111), StringDecoder.LookupString(-1118834093), 126);
            }
        }

        int tileCount = 0;
        // 64 16-bit counts, 4 bytes apart from 46384, are summed into the tile total.
        i = 46384;
        for (int m = 0; m < 64; m++)
        {
            tileCount += (array[i + 1] << 8) + array[i];
            i += 4;
        }
        sector.tiles = new MapSector.TextureTile[tileCount];

        // Tile records are 52 bytes each from 46640: a texture byte plus 3 skipped bytes, then
        // four vertices of three floats. Each vertex is shifted by 20 in X and Z.
        i = 46640;
        for (int n = 0; n < tileCount; n++)
        {
            Vector3[] vertices = new Vector3[4];
            int textureIndex = array[i];
            i += 4;
            // For every vertex of the tile square
            for (int vertex = 0; vertex < 4; vertex++)
            {
                // 3 points each for x, y, z
                for (int axis = 0; axis < 3; axis++)
                {
                    vertices[vertex][axis] = BitConverter.ToSingle(array, i + (vertex * 12) + (axis * 4));
                }
                vertices[vertex] += new Vector3(20f, 0f, 20f);
            }
            sector.tiles[n] = new MapSector.TextureTile(baseId + n, textureIndex, vertices);
            i += 48;
        }
        return true;
    }
}
