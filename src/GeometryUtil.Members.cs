using System;
using OpenTK;

public sealed partial class GeometryUtil
{
  /// <summary>
  /// Order in which BuildTransform applies the three rotations.
  /// </summary>
  public enum RotationOrder
  {
    XYZ,
    XZY,
    YXZ,
    YZX,
    ZXY,
    ZYX
  }

  public partial struct Camera
  {
    /// <summary>
    /// Builds the bounding volume of a mesh as placed: the mesh's box is turned by the placement's
    /// rotation (degrees, Y then X then Z, as BuildTransform does for placed pieces), stretched by
    /// its Scale and moved to its Position. nearPoints and farPoints keep the corner offsets from
    /// the position at scale one, so SetScale can rescale the volume later.
    /// </summary>
    public static Camera Create(MeshData mesh, SpatialState placement)
    {
      Vector3 min = Vector3.Zero;
      Vector3 max = Vector3.Zero;
      if (mesh != null && mesh.Positions != null && mesh.Positions.Length > 0)
      {
        min = mesh.Positions[0];
        max = mesh.Positions[0];
        for (int i = 1; i < mesh.Positions.Length; i++)
        {
          Vector3.ComponentMin(ref min, ref mesh.Positions[i], out min);
          Vector3.ComponentMax(ref max, ref mesh.Positions[i], out max);
        }
      }
      Vector3 rotation = placement.Velocity;
      Vector3 origin = Vector3.Zero;
      Matrix4 turn;
      BuildTransform(RotationOrder.YXZ, ref rotation, ref origin, out turn);
      Camera camera = new Camera();
      camera.matrix = Matrix4.Scale(placement.Scale) * turn;
      camera.position = placement.Position;
      camera.direction = Vector3.Normalize(Vector3.TransformVector(AxisZ, turn));
      camera.up = Vector3.Normalize(Vector3.TransformVector(AxisY, turn));
      camera.right = Vector3.Normalize(Vector3.TransformVector(AxisX, turn));
      camera.nearPoints = new Vector3[4];
      camera.farPoints = new Vector3[4];
      // Corners 0-3 lie on the box's low Z face and 4-7 on its high Z face, both counter-clockwise
      // seen from -Z: (min,min), (max,min), (max,max), (min,max) in X and Y.
      for (int i = 0; i < 4; i++)
      {
        float x = (i == 1 || i == 2) ? max.X : min.X;
        float y = (i >= 2) ? max.Y : min.Y;
        camera.nearPoints[i] = Vector3.Transform(new Vector3(x, y, min.Z), camera.matrix);
        camera.farPoints[i] = Vector3.Transform(new Vector3(x, y, max.Z), camera.matrix);
      }
      camera.Corners = new Vector3[8];
      camera.SetScale(1f);
      // Outward face normals: -Z, +Z, -Y, +Y, -X, +X of the placed box.
      camera.Normals = new Vector3[]
      {
        -camera.direction, camera.direction, -camera.up, camera.up, -camera.right, camera.right
      };
      return camera;
    }

    /// <summary>
    /// Sets the volume's size to scale times the placed box, keeping its position; Corners are
    /// rebuilt from the unscaled corner offsets.
    /// </summary>
    public void SetScale(float scale)
    {
      for (int i = 0; i < 4; i++)
      {
        this.Corners[i] = this.position + this.nearPoints[i] * scale;
        this.Corners[i + 4] = this.position + this.farPoints[i] * scale;
      }
    }
  }
}
