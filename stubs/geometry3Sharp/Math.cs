/*
 * Stand-in for geometry3Sharp (namespace g3), written from its callers in this repo: vectors,
 * index tuples, boxes, quaternions, triangles, point-triangle distance and DVector. All of it does
 * real work.
 */
using System;
using System.Collections.Generic;

namespace g3 {
  public struct Vector2d {
    public double x, y;
    public Vector2d(double x, double y) { this.x = x; this.y = y; }
    public double LengthSquared => x * x + y * y;
    public double Length => Math.Sqrt(LengthSquared);
    public static Vector2d operator +(Vector2d a, Vector2d b) => new Vector2d(a.x + b.x, a.y + b.y);
    public static Vector2d operator -(Vector2d a, Vector2d b) => new Vector2d(a.x - b.x, a.y - b.y);
    public static Vector2d operator *(Vector2d a, double f) => new Vector2d(a.x * f, a.y * f);
    public static double Cross(Vector2d a, Vector2d b) => a.x * b.y - a.y * b.x;
    public override string ToString() => $"{x} {y}";
  }

  public struct Vector3d {
    public double x, y, z;
    public Vector3d(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
    public static readonly Vector3d Zero = new Vector3d(0, 0, 0);
    public static readonly Vector3d AxisX = new Vector3d(1, 0, 0);
    public static readonly Vector3d AxisY = new Vector3d(0, 1, 0);
    public static readonly Vector3d AxisZ = new Vector3d(0, 0, 1);

    public double this[int i] {
      get => i == 0 ? x : i == 1 ? y : z;
      set { if (i == 0) x = value; else if (i == 1) y = value; else z = value; }
    }
    public double LengthSquared => x * x + y * y + z * z;
    public double Length => Math.Sqrt(LengthSquared);
    public double LengthL1 => Math.Abs(x) + Math.Abs(y) + Math.Abs(z);
    public Vector3d Normalized { get { var l = Length; return l > 1e-300 ? this / l : Zero; } }
    public double Dot(Vector3d v) => x * v.x + y * v.y + z * v.z;
    public static double Dot(Vector3d a, Vector3d b) => a.Dot(b);
    public static Vector3d Cross(Vector3d a, Vector3d b) =>
      new Vector3d(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

    public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3d operator +(Vector3d a, double f) => new Vector3d(a.x + f, a.y + f, a.z + f);
    public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3d operator -(Vector3d a) => new Vector3d(-a.x, -a.y, -a.z);
    public static Vector3d operator *(Vector3d a, double f) => new Vector3d(a.x * f, a.y * f, a.z * f);
    public static Vector3d operator *(double f, Vector3d a) => a * f;
    public static Vector3d operator /(Vector3d a, double f) => new Vector3d(a.x / f, a.y / f, a.z / f);
    public override string ToString() => $"{x} {y} {z}";
  }

  public struct Index2i {
    public int a, b;
    public Index2i(int a, int b) { this.a = a; this.b = b; }
  }

  public struct Index3i {
    public int a, b, c;
    public Index3i(int a, int b, int c) { this.a = a; this.b = b; this.c = c; }
    public int this[int i] {
      get => i == 0 ? a : i == 1 ? b : c;
      set { if (i == 0) a = value; else if (i == 1) b = value; else c = value; }
    }
  }

  public struct AxisAlignedBox3d {
    public Vector3d Min, Max;
    public AxisAlignedBox3d(Vector3d min, Vector3d max) { Min = min; Max = max; }
    public static readonly AxisAlignedBox3d Empty = new AxisAlignedBox3d(
      new Vector3d(double.MaxValue, double.MaxValue, double.MaxValue), new Vector3d(-double.MaxValue, -double.MaxValue, -double.MaxValue));
    public double Width => Math.Max(Max.x - Min.x, 0);
    public double Height => Math.Max(Max.y - Min.y, 0);
    public double Depth => Math.Max(Max.z - Min.z, 0);
    public double MaxDim => Math.Max(Width, Math.Max(Height, Depth));
    public void Contain(Vector3d v) {
      Min = new Vector3d(Math.Min(Min.x, v.x), Math.Min(Min.y, v.y), Math.Min(Min.z, v.z));
      Max = new Vector3d(Math.Max(Max.x, v.x), Math.Max(Max.y, v.y), Math.Max(Max.z, v.z));
    }
    public AxisAlignedBox3d Expanded(double d) => new AxisAlignedBox3d(Min + (-d), Max + d);
    /// <summary>Squared distance from v to the box, 0 inside.</summary>
    public double DistanceSquared(Vector3d v) {
      double s = 0;
      for (int i = 0; i < 3; i++) {
        var d = Math.Max(0, Math.Max(Min[i] - v[i], v[i] - Max[i]));
        s += d * d;
      }
      return s;
    }
  }

  public struct Quaterniond {
    public double x, y, z, w;
    public Quaterniond(double x, double y, double z, double w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static readonly Quaterniond Identity = new Quaterniond(0, 0, 0, 1);

    public static Quaterniond AxisAngleD(Vector3d axis, double angleDeg) {
      var a = axis.Normalized;
      var h = angleDeg * Math.PI / 360;
      var s = Math.Sin(h);
      return new Quaterniond(a.x * s, a.y * s, a.z * s, Math.Cos(h));
    }

    /// <summary>The rotation about 'around' that brings 'from' as close as it can to 'to'.</summary>
    public static Quaterniond FromToConstrained(Vector3d from, Vector3d to, Vector3d around) {
      var a = around.Normalized;
      var f = from - a * from.Dot(a);
      var t = to - a * to.Dot(a);
      if (f.LengthSquared < 1e-24 || t.LengthSquared < 1e-24)
        return Identity;
      var angle = Math.Atan2(Vector3d.Cross(f, t).Dot(a), f.Dot(t));
      return AxisAngleD(a, angle * 180 / Math.PI);
    }

    public static Quaterniond operator *(Quaterniond a, Quaterniond b) => new Quaterniond(
      a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
      a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
      a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
      a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3d operator *(Quaterniond q, Vector3d v) {
      var u = new Vector3d(q.x, q.y, q.z);
      var t = 2 * Vector3d.Cross(u, v);
      return v + q.w * t + Vector3d.Cross(u, t);
    }
  }

  public struct Triangle3d {
    public Vector3d V0, V1, V2;
    public Triangle3d(Vector3d v0, Vector3d v1, Vector3d v2) { V0 = v0; V1 = v1; V2 = v2; }
    public Vector3d Normal => Vector3d.Cross(V1 - V0, V2 - V0).Normalized;
  }

  /// <summary>Closest point on a triangle to a point (region tests on the barycentric plane).</summary>
  public class DistPoint3Triangle3 {
    public Vector3d Point;
    public Triangle3d Triangle;
    public Vector3d TriangleClosest;
    public double DistanceSquared = -1;

    public DistPoint3Triangle3(Vector3d point, Triangle3d triangle) { Point = point; Triangle = triangle; }

    /// <summary>
    /// Each call here recomputes the closest point and DistanceSquared from the current Point and
    /// Triangle, unlike geometry3Sharp, whose Compute returns the cached result once
    /// DistanceSquared is no longer negative.
    /// </summary>
    public DistPoint3Triangle3 Compute() {
      TriangleClosest = Closest(Point, Triangle.V0, Triangle.V1, Triangle.V2);
      DistanceSquared = (TriangleClosest - Point).LengthSquared;
      return this;
    }

    static Vector3d Closest(Vector3d p, Vector3d a, Vector3d b, Vector3d c) {
      Vector3d ab = b - a, ac = c - a, ap = p - a;
      double d1 = ab.Dot(ap), d2 = ac.Dot(ap);
      if (d1 <= 0 && d2 <= 0) return a;
      var bp = p - b;
      double d3 = ab.Dot(bp), d4 = ac.Dot(bp);
      if (d3 >= 0 && d4 <= d3) return b;
      var vc = d1 * d4 - d3 * d2;
      if (vc <= 0 && d1 >= 0 && d3 <= 0) return a + ab * (d1 / (d1 - d3));
      var cp = p - c;
      double d5 = ab.Dot(cp), d6 = ac.Dot(cp);
      if (d6 >= 0 && d5 <= d6) return c;
      var vb = d5 * d2 - d1 * d6;
      if (vb <= 0 && d2 >= 0 && d6 <= 0) return a + ac * (d2 / (d2 - d6));
      var va = d3 * d6 - d5 * d4;
      if (va <= 0 && d4 - d3 >= 0 && d5 - d6 >= 0) return b + (c - b) * ((d4 - d3) / ((d4 - d3) + (d5 - d6)));
      var denom = va + vb + vc;
      if (Math.Abs(denom) < 1e-300) return a;
      return a + ab * (vb / denom) + ac * (vc / denom);
    }
  }

  /// <summary>A growable list; the callers only add, index and enumerate.</summary>
  public class DVector<T> : List<T> { }
}
