/*
 * Converts SharpDX quaternions and matrices to their WPF Media3D equivalents by copying
 * components.
 */
using SharpDX;
using System.Numerics;

namespace prirotra.HelixSharpDx.Wpf
{
    public static class NumericsExtensions
    {
        public static System.Windows.Media.Media3D.Quaternion ToWpf(this SharpDX.Quaternion p) =>
            new System.Windows.Media.Media3D.Quaternion(p.X, p.Y, p.Z, p.W);
        /// <summary>
        /// Both types use the row-vector layout, so M41 to M43 land in WPF's OffsetX, OffsetY and
        /// OffsetZ unchanged.
        /// </summary>
        public static System.Windows.Media.Media3D.Matrix3D ToWpf(this Matrix p) => new System.Windows.Media.Media3D.Matrix3D(p.M11, p.M12, p.M13, p.M14, p.M21, p.M22, p.M23, p.M24, p.M31, p.M32, p.M33, p.M34, p.M41, p.M42, p.M43, p.M44);
    }
}
