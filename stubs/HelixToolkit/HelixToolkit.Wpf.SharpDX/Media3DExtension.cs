/*
 * Stand-in for HelixToolkit's conversions between WPF Media3D and SharpDX types, written from
 * their callers in this repo (all real work; both sides are row-vector, row-major).
 */
using System.Windows;
using System.Windows.Media.Media3D;
using SharpDX;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;

namespace HelixToolkit.Wpf.SharpDX {
  public static class Media3DExtension {
    public static Color4 ToColor4(this Color c) => new Color4(c.R / 255f, c.G / 255f, c.B / 255f, c.A / 255f);
    public static Vector3D ToVector3D(this Vector3 v) => new Vector3D(v.X, v.Y, v.Z);
    public static Point3D ToPoint3D(this Vector3 v) => new Point3D(v.X, v.Y, v.Z);
    public static Size3D ToSize3D(this Vector3 v) => new Size3D(v.X, v.Y, v.Z);
    public static Vector3 ToVector3(this Vector3D v) => new Vector3((float)v.X, (float)v.Y, (float)v.Z);
    public static Vector3 ToVector3(this Point3D p) => new Vector3((float)p.X, (float)p.Y, (float)p.Z);
    public static Vector2 ToVector2(this Point p) => new Vector2((float)p.X, (float)p.Y);
    public static Point ToPoint(this Vector2 v) => new Point(v.X, v.Y);

    public static Matrix3D ToMatrix3D(this Matrix m) => new Matrix3D(m.M11, m.M12, m.M13, m.M14, m.M21, m.M22, m.M23, m.M24,
      m.M31, m.M32, m.M33, m.M34, m.M41, m.M42, m.M43, m.M44);

    public static Matrix ToMatrix(this Matrix3D m) => new Matrix((float)m.M11, (float)m.M12, (float)m.M13, (float)m.M14,
      (float)m.M21, (float)m.M22, (float)m.M23, (float)m.M24, (float)m.M31, (float)m.M32, (float)m.M33, (float)m.M34,
      (float)m.OffsetX, (float)m.OffsetY, (float)m.OffsetZ, (float)m.M44);

    public static Matrix ToMatrix(this Transform3D t) => t.Value.ToMatrix();

    /// <summary>t first, then next.</summary>
    public static Transform3D AppendTransform(this Transform3D t, Transform3D next) {
      var group = new Transform3DGroup();
      group.Children.Add(t);
      group.Children.Add(next);
      return group;
    }
  }
}
