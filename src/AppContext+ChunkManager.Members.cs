using System;

using OpenTK;

public sealed partial class AppContext
{
    public sealed partial class ChunkManager
    {
        /// <summary>
        /// World units per collision cell; a zone is 2048 by 2048 cells, one flag each.
        /// </summary>
        public const int CellSize = 5;

        public const int CellsPerSide = 2048;

        /// <summary>
        /// Collision cell of a world position: x, height and z, each the coordinate divided by
        /// the cell size.
        /// </summary>
        public static int[] GetCell(Vector3 position)
        {
            return new int[] { (int)Math.Floor(position.X / CellSize), (int)Math.Floor(position.Y / CellSize), (int)Math.Floor(position.Z / CellSize) };
        }

        /// <summary>
        /// Index of a cell in the flag arrays, row by row along z.
        /// </summary>
        public static int FlagIndex(int x, int z)
        {
            return z * CellsPerSide + x;
        }

        /// <summary>
        /// True when the cell is outside the zone or its collision flag is set.
        /// </summary>
        public bool IsBlocked(int x, int z)
        {
            if (x < 0 || z < 0 || x >= CellsPerSide || z >= CellsPerSide)
            {
                return true;
            }
            return this.CollisionFlags[FlagIndex(x, z)];
        }

        /// <summary>
        /// The cell to walk to for reaching target, coming along heading (degrees from +z toward
        /// +x): it lies range cells short of the target on the line of approach. Blocked cells on
        /// that line are skipped toward the target; when every one is blocked the target cell
        /// itself is returned.
        /// </summary>
        public static int[] FindPath(int[] target, float heading, int range)
        {
            int direction = ((int)Math.Round(heading / 22.5f) % 16 + 16) % 16;
            float[] step = ChunkManager.directionSteps[direction];
            ChunkManager chunks = AppContext.Map.Chunks;
            for (int distance = range; distance > 0; distance--)
            {
                int x = target[0] - (int)Math.Round(step[0] * distance);
                int z = target[2] - (int)Math.Round(step[1] * distance);
                if (!chunks.IsBlocked(x, z))
                {
                    return new int[] { x, target[1], z };
                }
            }
            return new int[] { target[0], target[1], target[2] };
        }

        /// <summary>
        /// True when cell lies within range cells of origin on the ground plane.
        /// </summary>
        public bool Locate(int[] cell, int[] origin, int range)
        {
            int dx = cell[0] - origin[0];
            int dz = cell[2] - origin[2];
            return dx * dx + dz * dz <= range * range;
        }

        /// <summary>
        /// World position of the centre of the path's end cell, at the height of from, and the way
        /// there from from.
        /// </summary>
        public void Locate(int[] path, Vector3 from, out Vector3 position, out Vector3 way)
        {
            position = new Vector3(path[0] * CellSize + CellSize / 2f, from.Y, path[2] * CellSize + CellSize / 2f);
            way = Vector3.Subtract(position, from);
        }

        /// <summary>
        /// Where a point lies seen from from: the point itself, the way to it and its distance.
        /// </summary>
        public void Locate(Vector3 point, Vector3 from, out Vector3 position, out Vector3 way, out float distance)
        {
            position = point;
            way = Vector3.Subtract(point, from);
            distance = way.Length;
        }

        /// <summary>
        /// Step of one cell along compass direction index (16 directions of 22.5 degrees, 0 along
        /// +z, 4 along +x), as x and z.
        /// </summary>
        private static void FillDirectionStep(ref float[] table, int index)
        {
            double angle = index * 22.5 * Math.PI / 180.0;
            table = new float[] { (float)Math.Sin(angle), (float)Math.Cos(angle) };
        }

        /// <summary>
        /// A warp to another area: the collision flags of its zone are loaded.
        /// </summary>
        private void LoadCollisionFlags(int areaId)
        {
            bool[] flags = CollisionFlagLoader.LoadCollisionFlags(areaId / 10000);
            Array.Copy(flags, this.CollisionFlags, this.CollisionFlags.Length);
        }
    }
}
