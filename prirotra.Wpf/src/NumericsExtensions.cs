/*
 * Converts System.Numerics matrices, quaternions and vectors to their WPF 3D counterparts, and
 * wraps matrices and quaternions as Transform3D objects.
 */
using System.Numerics;
using System.Windows.Media.Media3D;

namespace prirotra.Wpf
{
    public static class NumericsExtensions
    {
        // https://stackoverflow.com/questions/19112263/how-to-flip-3d-model-over-another-model-with-wpf
        public static Matrix3D ToWpf(this System.Numerics.Matrix4x4 matrix)
        {
            // Both types use row vectors with the translation in the fourth row, so copying the
            // sixteen elements in order keeps the same transform; M41 to M43 become OffsetX to
            // OffsetZ.
            return new Matrix3D(
                matrix.M11, matrix.M12, matrix.M13, matrix.M14,
                matrix.M21, matrix.M22, matrix.M23, matrix.M24,
                matrix.M31, matrix.M32, matrix.M33, matrix.M34,
                matrix.M41, matrix.M42, matrix.M43, matrix.M44);
        }

        public static Transform3D ToTransform(this Matrix3D matrix)
        {
            return new MatrixTransform3D(matrix);
        }

        public static Transform3D ToTransform(this System.Windows.Media.Media3D.Quaternion q)
        {
            return new RotateTransform3D(new QuaternionRotation3D(q));
        }

        public static System.Windows.Media.Media3D.Quaternion ToWpf(this System.Numerics.Quaternion q)
        {
            return new System.Windows.Media.Media3D.Quaternion(q.X, q.Y, q.Z, q.W);
        }

        public static Vector3 ToDotNet(this Vector3D q)
        {
            // Each double component is narrowed to float, which loses precision.
            return new Vector3((float)q.X, (float)q.Y, (float)q.Z);
        }
    }
}
