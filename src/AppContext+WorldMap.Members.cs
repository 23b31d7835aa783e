using System;
using System.Drawing;

using OpenTK;
using OpenTK.Graphics.OpenGL;

public sealed partial class AppContext
{
    public sealed partial class WorldMap
    {
        /// <summary>
        /// World units per map sector; a zone is 16 by 16 sectors.
        /// </summary>
        public const int SectorSize = 640;

        /// <summary>
        /// The view is at most this wide for its height (16:9); a wider window gets a centred view.
        /// </summary>
        private const float MaxAspect = 1.77778f;

        /// <summary>
        /// Zone (map number) the position lies in.
        /// </summary>
        private int zone;

        /// <summary>
        /// Size of the whole client area, as last passed to SetViewSize(width, height).
        /// </summary>
        public Size ClientSize;

        /// <summary>
        /// Width over height of the view.
        /// </summary>
        public float AspectRatio = 1f;

        /// <summary>
        /// Size of one base (600-high) pixel in normalised device units across and up the view.
        /// </summary>
        public float BasePixelSizeX,
                     BasePixelSizeY;

        /// <summary>
        /// Area id of a zone and sector: zone * 10000 + sector column * 100 + sector row, the id
        /// of the sector files and of the tile requests.
        /// </summary>
        public static int AreaId(int zone, Vector3 position)
        {
            return zone * 10000 + (int)(position.X / SectorSize) * 100 + (int)(position.Z / SectorSize);
        }

        public int GetZone()
        {
            return this.zone;
        }

        /// <summary>
        /// Area id of the sector the position lies in.
        /// </summary>
        public int GetMapId()
        {
            return AreaId(this.zone, this.Position);
        }

        /// <summary>
        /// Column and row of the sector the position lies in, 0 to 15 each.
        /// </summary>
        public int[] GetSector()
        {
            return new int[] { (int)(this.Position.X / SectorSize), (int)(this.Position.Z / SectorSize) };
        }

        /// <summary>
        /// Collision cell of the position.
        /// </summary>
        public int[] GetCell()
        {
            return this.cell;
        }

        /// <summary>
        /// Moves the position to (x, z) in the current zone. Entering another sector raises the
        /// primary callback with the new area id.
        /// </summary>
        public void SetPosition(float x, float z)
        {
            this.Position.X = x;
            this.Position.Z = z;
            this.MoveTo(false);
        }

        /// <summary>
        /// Puts the position at (x, z) of zone and raises the secondary callback with the area id
        /// when notify is set, so the whole area is loaded again.
        /// </summary>
        public void WarpTo(int zone, float x, float z, bool notify)
        {
            this.zone = zone;
            this.Position.X = x;
            this.Position.Z = z;
            this.MoveTo(notify);
        }

        /// <summary>
        /// Warps to the centre of the sector with the given area id.
        /// </summary>
        public void WarpToArea(int areaId)
        {
            this.WarpTo(areaId / 10000, (areaId % 10000 / 100) * SectorSize + SectorSize / 2, (areaId % 100) * SectorSize + SectorSize / 2, true);
        }

        private void MoveTo(bool warped)
        {
            int[] moved = AppContext.ChunkManager.GetCell(this.Position);
            this.cell[0] = moved[0];
            this.cell[1] = moved[1];
            this.cell[2] = moved[2];

            int areaId = this.GetMapId();
            bool entered = areaId != this.currentIndex;
            this.currentIndex = areaId;

            if (this.vectorCallback != null)
            {
                this.vectorCallback(this.Position.X, this.Position.Y, this.Position.Z);
            }

            if (warped)
            {
                if (this.secondaryCallback != null)
                {
                    this.secondaryCallback(areaId);
                }
            }
            else if (entered && this.primaryCallback != null)
            {
                this.primaryCallback(areaId);
            }
        }

        /// <summary>
        /// Sets the view for a client area of width by height: the view is the client area, cut to
        /// a centred 16:9 strip when the window is wider, and the scales follow its size against a
        /// 600-pixel-high base.
        /// </summary>
        public void SetViewSize(int width, int height)
        {
            this.ClientSize = new Size(width, height);
            if ((float)width / height > MaxAspect)
            {
                int viewWidth = (int)(height * MaxAspect);
                this.Bounds = new Rectangle((width - viewWidth) / 2, 0, viewWidth, height);
            }
            else
            {
                this.Bounds = new Rectangle(0, 0, width, height);
            }

            this.AspectRatio = (float)this.Bounds.Width / this.Bounds.Height;
            this.Scale = this.Bounds.Height / 600f;
            this.Offset = this.Scale;
            this.PixelSizeX = 2f / this.Bounds.Width;
            this.PixelSizeY = 2f / this.Bounds.Height;
            this.BasePixelSizeX = this.PixelSizeX * this.Scale;
            this.BasePixelSizeY = this.PixelSizeY * this.Scale;
        }

        /// <summary>
        /// Registers a handler for entering another sector (primary callback).
        /// </summary>
        public void AddSectorEnteredHandler(WorldMap.IndexCallback callback)
        {
            this.primaryCallback = (WorldMap.IndexCallback)Delegate.Combine(this.primaryCallback, callback);
        }

        /// <summary>
        /// Registers a handler for a warp (secondary callback).
        /// </summary>
        public void AddWarpHandler(WorldMap.IndexCallback callback)
        {
            this.secondaryCallback = (WorldMap.IndexCallback)Delegate.Combine(this.secondaryCallback, callback);
        }

        /// <summary>
        /// Registers a handler that gets the position whenever it changes.
        /// </summary>
        public void AddCameraMovedHandler(WorldMap.VectorCallback callback)
        {
            this.vectorCallback = (WorldMap.VectorCallback)Delegate.Combine(this.vectorCallback, callback);
        }

        public void AddActor(WanderingActor actor)
        {
            this.Registry.Entries.Add(actor);
        }

        /// <summary>
        /// Projects a world point to window coordinates of the view (x from the left, y from the
        /// bottom, z depth) with the current GL matrices, which are kept in ModelviewMatrix and
        /// ProjectionMatrix.
        /// </summary>
        public void Project(ref Vector3 point, out double[] screen)
        {
            GL.GetDouble(GetPName.ModelviewMatrix, this.ModelviewMatrix);
            GL.GetDouble(GetPName.ProjectionMatrix, this.ProjectionMatrix);
            screen = WorldMap.Project(point, this.ModelviewMatrix, this.ProjectionMatrix, this.Bounds);
        }

        /// <summary>
        /// gluProject with column-major model-view and projection matrices; the result is relative
        /// to the view's lower left corner.
        /// </summary>
        public static double[] Project(Vector3 point, double[] modelview, double[] projection, Rectangle view)
        {
            double[] eye = new double[4];
            double[] clip = new double[4];
            double[] world = { point.X, point.Y, point.Z, 1.0 };
            for (int row = 0; row < 4; row++)
            {
                eye[row] = modelview[row] * world[0] + modelview[4 + row] * world[1] + modelview[8 + row] * world[2] + modelview[12 + row] * world[3];
            }
            for (int row = 0; row < 4; row++)
            {
                clip[row] = projection[row] * eye[0] + projection[4 + row] * eye[1] + projection[8 + row] * eye[2] + projection[12 + row] * eye[3];
            }
            if (clip[3] == 0.0)
            {
                return new double[] { 0.0, 0.0, 0.0 };
            }
            return new double[]
            {
                (clip[0] / clip[3] * 0.5 + 0.5) * view.Width,
                (clip[1] / clip[3] * 0.5 + 0.5) * view.Height,
                clip[2] / clip[3] * 0.5 + 0.5,
            };
        }
    }
}
