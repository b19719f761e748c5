/*
 * Converts between System.Numerics types and WPF 3D types, and wraps a matrix or quaternion in a
 * Transform3D. Both matrix types use row vectors with the translation in the fourth row, so
 * elements copy one to one. Conversions into Vector3 or Vector2 narrow double to float and can
 * lose precision.
 */
using System.Numerics;
using System.Windows.Media.Media3D;

namespace prirotra.Wpf
{
    public static class NumericsExtensions
    {
        public static Matrix3D ToWpf(this Matrix4x4 matrix)
        {
            return new Matrix3D(
                matrix.M11, matrix.M12, matrix.M13, matrix.M14,
                matrix.M21, matrix.M22, matrix.M23, matrix.M24,
                matrix.M31, matrix.M32, matrix.M33, matrix.M34,
                matrix.M41, matrix.M42, matrix.M43, matrix.M44);
        }

        public static Transform3D ToTransform(this Matrix3D matrix) => new MatrixTransform3D(matrix);
        public static Transform3D ToTransform(this System.Windows.Media.Media3D.Quaternion q) => new RotateTransform3D(new QuaternionRotation3D(q));
        /// <summary>
        /// Both quaternion types take their components in x, y, z, w order.
        /// </summary>
        public static System.Windows.Media.Media3D.Quaternion ToWpf(this System.Numerics.Quaternion q) => new System.Windows.Media.Media3D.Quaternion(q.X, q.Y, q.Z, q.W);
        public static Vector3 ToDotNet(this Vector3D q) => new Vector3((float)q.X, (float)q.Y, (float)q.Z);
        public static System.Numerics.Vector2 ToDotNet(this System.Windows.Vector p) => new System.Numerics.Vector2((float)p.X, (float)p.Y);
        public static Vector3D ToWpf(this Vector3 p) => new Vector3D(p.X, p.Y, p.Z);
    }
}
