using System;
using System.ComponentModel;
using OpenTK;

/// <summary>
/// Geometry helpers for projection and rotation.
/// </summary>
public sealed partial class GeometryUtil
{
  /// <summary>
  /// Work matrix holding a translation.
  /// </summary>
  private static double[] translationMatrix = new double[] { 1d, 0d, 0d, 0d, 0d, 1d, 0d, 0d, 0d, 0d, 1d, 0d, 0d, 0d, 0d, 1d };

  /// <summary>
  /// Gets the angle in degrees of a vector around the Y axis.
  /// </summary>
  public static float GetAngleAroundY(ref Vector3 vector)
  {
    // A zero-length vector returns 0 instead of dividing by zero.
    if (vector.LengthSquared == 0f)
    {
      return 0f;
    }
    Vector3 forward = Vector3.UnitZ;
    float angle;
    Vector3.Dot(ref vector, ref forward, out angle);
    // Gives the angle from +Z in degrees (57.295776 is 180/π). X < 0 mirrors it into 180 to 360.
    // For example, (1,0,0) gives 90 and (-1,0,0) gives 270.
    angle = (float)Math.Acos(angle / vector.Length) * 57.295776f;
    if (vector.X < 0f)
    {
      angle = 360f - angle;
    }
    return angle;
  }

  /// <summary>
  /// Builds a direction vector from two angles.
  /// </summary>
  public static Vector3 SphericalToVector(int yaw, int pitch)
  {
    return new Vector3(Display.Trig.Cos(pitch) * Display.Trig.Sin(yaw), Display.Trig.Sin(pitch), Display.Trig.Cos(pitch) * Display.Trig.Cos(yaw));
  }

  /// <summary>
  /// Multiplies two 4x4 matrices.
  /// </summary>
  public static void MultiplyMatrices(double[] left, double[] right, double[] result)
  {
    for (int i = 0; i < 16; i++)
    {
      double sum = 0d;
      for (int j = 0; j < 4; j++)
      {
        // result is written while the inputs are still being read, so it must not be the same
        // array as left or right.
        sum += left[i % 4 * 4 + j] * right[j * 4 + (i >> 2)];
      }
      result[i / 4 + i % 4 * 4] = sum;
    }
  }

  public static void MultiplyByIndices(double[] matrix, int[] indices, double[] result)
  {
  }

  /// <summary>
  /// Projects a point to 2D coordinates.
  /// </summary>
  public static void ProjectToScreen2D(Vector3 point, double[] matrix, out double[] result)
  {
    result = new double[2];
    result[0] = point.X * matrix[0] + point.Y * matrix[4] + point.Z * matrix[8] + matrix[12];
    result[1] = point.X * matrix[1] + point.Y * matrix[5] + point.Z * matrix[9] + matrix[13];
    // Perspective divide by w. A point with w = 0 yields infinities or NaN.
    double w = point.X * matrix[3] + point.Y * matrix[7] + point.Z * matrix[11] + matrix[15];
    double inverse = 1d / w;
    result[0] *= inverse;
    result[1] *= inverse;
  }

  /// <summary>
  /// Projects a point with a 4x4 matrix.
  /// </summary>
  public static void ProjectPoint(Vector3 point, double[] matrix, out Vector3 result)
  {
    result = default(Vector3);
    result.X = (float)(point.X * matrix[0] + point.Y * matrix[4] + point.Z * matrix[8] + matrix[12]);
    result.Y = (float)(point.X * matrix[1] + point.Y * matrix[5] + point.Z * matrix[9] + matrix[13]);
    result.Z = (float)(point.X * matrix[2] + point.Y * matrix[6] + point.Z * matrix[10] + matrix[14]);
    float w = (float)(point.X * matrix[3] + point.Y * matrix[7] + point.Z * matrix[11] + matrix[15]);
    float inverse = 1f / w;
    result.X *= inverse;
    result.Y *= inverse;
    result.Z *= inverse;
  }

  /// <summary>
  /// Rotates a vector around the Y axis.
  /// </summary>
  public static void RotateAroundY(ref Vector3 vector, float angle)
  {
    // angle is in radians here, unlike BuildTransform, which takes degrees.
    float cos = (float)Math.Cos(angle);
    float sin = (float)Math.Sin(angle);
    float x = vector.X;
    vector.X = x * cos - vector.Z * sin;
    vector.Z = x * sin + vector.Z * cos;
  }

  /// <summary>
  /// Builds a transform from rotation angles in degrees and a translation.
  /// </summary>
  public static void BuildTransform(RotationOrder order, ref Vector3 rotation, ref Vector3 translation, out Matrix4 result)
  {
    result.Row0.W = 0f;
    result.Row1.W = 0f;
    result.Row2.W = 0f;
    // Translation goes in Row3, the row-vector layout that OpenTK's Matrix4 uses.
    result.Row3.W = 1f;
    result.Row3.X = translation.X;
    result.Row3.Y = translation.Y;
    result.Row3.Z = translation.Z;
    // 0.017453292 is π/180 and converts degrees to radians.
    float sx = (float)Math.Sin(rotation.X * 0.017453292f);
    float sy = (float)Math.Sin(rotation.Y * 0.017453292f);
    float sz = (float)Math.Sin(rotation.Z * 0.017453292f);
    float cx = (float)Math.Cos(rotation.X * 0.017453292f);
    float cy = (float)Math.Cos(rotation.Y * 0.017453292f);
    float cz = (float)Math.Cos(rotation.Z * 0.017453292f);
    switch (order)
    {
      case RotationOrder.ZYX:
        result.Row0.X = cy * cz;
        result.Row1.X = -cy * sz;
        result.Row2.X = sy;
        result.Row0.Y = cz * sx * sy + cx * sz;
        result.Row1.Y = cx * cz - sx * sy * sz;
        result.Row2.Y = -cy * sx;
        result.Row0.Z = -cx * cz * sy + sx * sz;
        result.Row1.Z = cz * sx + cx * sy * sz;
        result.Row2.Z = cx * cy;
        return;
      case RotationOrder.XZY:
        result.Row0.X = cy * cz;
        result.Row1.X = sx * sy - cx * cy * sz;
        result.Row2.X = cx * sy + cy * sx * sz;
        result.Row0.Y = sz;
        result.Row1.Y = cx * cz;
        result.Row2.Y = -cz * sx;
        result.Row0.Z = -cz * sy;
        result.Row1.Z = cy * sx + cx * sy * sz;
        result.Row2.Z = cx * cy - sx * sy * sz;
        return;
      case RotationOrder.YXZ:
        result.Row0.X = cy * cz - sx * sy * sz;
        result.Row1.X = -cx * sz;
        result.Row2.X = cz * sy + cy * sx * sz;
        result.Row0.Y = cz * sx * sy + cy * sz;
        result.Row1.Y = cx * cz;
        result.Row2.Y = -cy * cz * sx + sy * sz;
        result.Row0.Z = -cx * sy;
        result.Row1.Z = sx;
        result.Row2.Z = cx * cy;
        return;
      case RotationOrder.XYZ:
        result.Row0.X = cy * cz;
        result.Row1.X = cz * sx * sy - cx * sz;
        result.Row2.X = cx * cz * sy + sx * sz;
        result.Row0.Y = cy * sz;
        result.Row1.Y = cx * cz + sx * sy * sz;
        result.Row2.Y = -cz * sx + cx * sy * sz;
        result.Row0.Z = -sy;
        result.Row1.Z = cy * sx;
        result.Row2.Z = cx * cy;
        return;
      case RotationOrder.ZXY:
        result.Row0.X = cy * cz + sx * sy * sz;
        result.Row1.X = cz * sx * sy - cy * sz;
        result.Row2.X = cx * sy;
        result.Row0.Y = cx * sz;
        result.Row1.Y = cx * cz;
        result.Row2.Y = -sx;
        result.Row0.Z = -cz * sy + cy * sx * sz;
        result.Row1.Z = cy * cz * sx + sy * sz;
        result.Row2.Z = cx * cy;
        return;
      case RotationOrder.YZX:
        result.Row0.X = cy * cz;
        result.Row1.X = -sz;
        result.Row2.X = cz * sy;
        result.Row0.Y = sx * sy + cx * cy * sz;
        result.Row1.Y = cx * cz;
        result.Row2.Y = -cy * sx + cx * sy * sz;
        result.Row0.Z = -cx * sy + cy * sx * sz;
        result.Row1.Z = cz * sx;
        result.Row2.Z = cx * cy + sx * sy * sz;
        return;
      default:
        // An unrecognised order is logged and rejected. result is left partly written.
        Logger.GetInstance().Write(Logger.LogLevel.Fatal, StringDecoder.LookupString(-1118861569), StringDecoder.LookupString(-1118861631), StringDecoder.LookupString(-1118861664), StringDecoder.LookupString(-1118861688), 213);
        throw new InvalidEnumArgumentException();
    }
  }

  /// <summary>
  /// Converts a quaternion to a rotation matrix.
  /// </summary>
  public static void QuaternionToMatrix(ref Quaternion rotation, out Matrix4 result)
  {
    float w = rotation.W;
    float x = rotation.X;
    float y = rotation.Y;
    float z = rotation.Z;
    // Assumes a unit quaternion. Otherwise the matrix also scales.
    float xx = x * x * 2f;
    float yy = y * y * 2f;
    float zz = z * z * 2f;
    float xy = x * y * 2f;
    float yz = y * z * 2f;
    float zx = z * x * 2f;
    float xw = x * w * 2f;
    float yw = y * w * 2f;
    float zw = z * w * 2f;
    result.Row0.X = 1f - yy - zz;
    result.Row1.Y = 1f - zz - xx;
    result.Row2.Z = 1f - xx - yy;
    result.Row0.W = 0f;
    result.Row1.W = 0f;
    result.Row2.W = 0f;
    result.Row0.Y = xy + zw;
    result.Row0.Z = zx - yw;
    result.Row1.Z = yz + xw;
    result.Row1.X = xy - zw;
    result.Row2.X = zx + yw;
    result.Row2.Y = yz - xw;
    result.Row3 = Vector4.UnitW;
  }

  /// <summary>
  /// Applies a translation to a 4x4 matrix.
  /// </summary>
  public static void TranslateMatrix(double[] matrix, double x, double y, double z, ref double[] result)
  {
    // Writes into one shared static work matrix, so concurrent calls interfere. result must not be
    // matrix.
    translationMatrix[12] = x;
    translationMatrix[13] = y;
    translationMatrix[14] = z;
    for (int i = 0; i < 16; i++)
    {
      double sum = 0d;
      for (int j = 0; j < 4; j++)
      {
        sum += translationMatrix[i % 4 * 4 + j] * matrix[j * 4 + (i >> 2)];
      }
      result[i / 4 + i % 4 * 4] = sum;
    }
  }

  /// <summary>
  /// Checks whether two points lie within a radius of each other.
  /// </summary>
  public static bool IsWithinRadius(Vector3 first, Vector3 second, int radius)
  {
    // radius * radius is int arithmetic and overflows for radius above 46340.
    return (first - second).LengthSquared <= radius * radius;
  }

  /// <summary>
  /// Camera volume data.
  /// </summary>
  public partial struct Camera
  {
    private Vector3[] nearPoints;
    private Vector3[] farPoints;
    public Vector3[] Corners;
    public Vector3[] Normals;
    private Vector3 position;
    private Vector3 direction;
    private Matrix4 matrix;
    private Vector3 up;
    private Vector3 right;
    private float[] projection;
    private float[] modelView;
    private static readonly Vector3 AxisX = new Vector3(1f, 0f, 0f);
    private static readonly Vector3 AxisY = new Vector3(0f, 1f, 0f);
    private static readonly Vector3 AxisZ = new Vector3(0f, 0f, 1f);
  }

  /// <summary>
  /// A plane given by normal and distance.
  /// </summary>
  public struct Plane
  {
    public Vector3 Normal;
    public float Distance;

    public Plane(Plane other)
    {
      Normal = other.Normal;
      Distance = other.Distance;
    }

    /// <summary>
    /// Stores the negated distance. For example, normal (0,1,0) with 5 stores -5.
    /// </summary>
    public Plane(Vector3 normal, float distance)
    {
      Normal = normal;
      Distance = -distance;
    }

    public Plane(Vector3 normal, Vector3 point)
    {
      Normal = normal;
      // Distance is set so that Dot(Normal, p) + Distance is 0 for points on the plane. For
      // example, normal (0,1,0) through (0,5,0) gives -5.
      Distance = -Vector3.Dot(normal, point);
    }

    public Plane(Vector3 first, Vector3 second, Vector3 third)
    {
      Vector3 edge1 = second - first;
      Vector3 edge2 = third - first;
      // Point order picks the normal's side. Collinear points give a zero cross product, and
      // normalising it yields NaN.
      Normal = Vector3.Cross(edge1, edge2);
      Normal.Normalize();
      Distance = -Vector3.Dot(Normal, first);
    }

    private static readonly Plane Zero = new Plane(Vector3.Zero, 0f);
  }
}
