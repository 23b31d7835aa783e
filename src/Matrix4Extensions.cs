using OpenTK;

/// <summary>
/// Helpers on OpenTK's Matrix4.
/// </summary>
public static class Matrix4Extensions
{
    /// <summary>
    /// The matrix with its translation row (M41, M42, M43) set to zero, so that it only turns and
    /// scales; used for directions such as velocities and normals.
    /// </summary>
    public static Matrix4 ClearTranslation(this Matrix4 matrix)
    {
        matrix.M41 = 0f;
        matrix.M42 = 0f;
        matrix.M43 = 0f;
        return matrix;
    }
}
