using System;
using System.Xml.Serialization;
using System.IO.Compression;

using OpenTK.Graphics.OpenGL;

public sealed partial class AppContext
{
    public sealed partial class ChunkManager
    {
        /// <summary>
        /// One collision flag per cell, CellsPerSide by CellsPerSide (4,194,304 entries), row by
        /// row along z; ChunkDirty has the same size and is not used.
        /// </summary>
        public bool[]                                                   CollisionFlags = new bool[4194304],
                                                                        ChunkDirty  = new bool[4194304];
        public AppContext.WorldMap                                      World;
        private static float[][]                                        directionSteps;

        public ChunkManager(AppContext.WorldMap map)
        {
            // Registers with the map before World is set, so the callback must not read World
            // while it is being registered.
            map.AddWarpHandler(new WorldMap.IndexCallback(this.LoadCollisionFlags));
            this.World = map;
        }

        /// <summary>
        /// Fills one float table for each of the 16 indices once per process, before any
        /// ChunkManager is created.
        /// </summary>
        static ChunkManager()
        {
            ChunkManager.directionSteps = new float[16][];

            for (int i = 0; i < 16; i++)
            {
                ChunkManager.FillDirectionStep(ref ChunkManager.directionSteps[ i ], i);
            }
        }

    }
}
