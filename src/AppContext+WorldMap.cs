/*
 * Holds the state of the loaded world: its position, bounds, grid values, record registry, view
 * matrices and planes, and a set of tuning floats. Construction runs the field initializers first
 * and then creates the ChunkManager. That manager's constructor registers its LoadCollisionFlags
 * method through AddWarpHandler on this map before Chunks is assigned, so the handler exists while
 * Chunks is still null. The two delegate types describe callbacks that take one int or three
 * floats, and ChunkManager's collision loader is one IndexCallback.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Schema;


using OpenTK;

public sealed partial class AppContext
{
    public sealed partial class WorldMap
    {
        public OpenTK.Vector3                        Position;
        public                      ChunkManager         Chunks;
        /// <summary>
        /// primaryCallback and secondaryCallback each take one int and vectorCallback takes three
        /// floats; all three start null.
        /// </summary>
        private                     WorldMap.IndexCallback           primaryCallback;
        private                     WorldMap.IndexCallback           secondaryCallback;
        private                     WorldMap.VectorCallback       vectorCallback;

        private                     int                     currentIndex = -1;
        private                     int                     rangeX;
        private                     int                     rangeY;
        private                     int                     rangeZ;
        public                      int                          Seed          = 0;
        public                      System.Drawing.Rectangle     Bounds;
        private                     int[]                        gridSize     = new int[2];
        /// <summary>
        /// origin starts at a fixed point with y at zero. gridSize holds two ints and cell holds
        /// three, and all of them are zero at start.
        /// </summary>
        private                     OpenTK.Vector3               origin       = new OpenTK.Vector3(2112f, 0.0f, 8668f);
        private                     int[]                        cell         = new int[3];
        public                      int[]                        Heights;
        public                      AppContext.RecordSet             Registry     = new AppContext.RecordSet();
		
		private  					List<WanderingActor>					 actors		  = 
																	new List<WanderingActor>();

        /// <summary>
        /// ModelviewMatrix and ProjectionMatrix each have 16 slots, the same count as ChunkManager's
        /// directionSteps.
        /// </summary>
        public                      double[]                         ModelviewMatrix            = new double[16];
        /// <summary>
        /// Samples, Weights, History and Heights have no initializer and stay null until assigned.
        /// </summary>
        public                      double[]                         Samples;
        public                      double[]                         ProjectionMatrix       = new double[16];
        public                      double[]                         Weights;
        public                      double[]                         History;
        /// <summary>
        /// Planes has six slots, and each entry starts as default(Plane).
        /// </summary>
        public                      GeometryUtil.Plane[]             Planes           = new GeometryUtil.Plane[6];
        public                      float                            Scale,
                                                                     Offset,
                                                                     PixelSizeX;
	    private                     OpenTK.Vector3                   up = new OpenTK.Vector3(0.0f, 1f, 0.0f);
        public                      float                            PixelSizeY,
                                                                     Bias,
                                                                     Threshold,
                                                                     Weight,
                                                                     Decay;

        private                     float                            cachedX;
        private                     float                            cachedY;
        private                     float                            cachedZ;
        private                     float                            cachedW;
		
		
        #region Methods

        public WorldMap()
        {
            // Passing this lets ChunkManager keep the map in World and register its warp handler
            // before Chunks is set. Anything ChunkManager's constructor reaches through the map
            // therefore sees Chunks as null.
            this.Chunks = new AppContext.ChunkManager(this);
        }

        public delegate void VectorCallback( float p0, float p1, float p2);

        public delegate void IndexCallback( int p0);
        #endregion
    }
}
