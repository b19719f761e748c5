/*
 * Stand-in for geometry3Sharp (namespace g3), written from its callers in this repo: the mesh
 * generators (rectangle, capped cylinder or wedge, tube along a curve, triangulated polygon with
 * holes) and their output as DMesh3 or SimpleMesh. Real work. With Clockwise false, closed shapes
 * face outwards, the rectangle faces +Y and the polygon +Z; Clockwise true flips every triangle.
 * Vertices are always shared (NoSharedVertices is accepted and ignored) and no UVs are made.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace g3 {
  public abstract class MeshGenerator {
    public Vector3d[] vertices = new Vector3d[0];
    public Index3i[] triangles = new Index3i[0];
    public bool WantUVs = true;
    public bool WantNormals = true;
    public bool Clockwise = false;
    public bool NoSharedVertices = false;

    public abstract MeshGenerator Generate();

    Index3i Oriented(Index3i t) => Clockwise ? new Index3i(t.a, t.c, t.b) : t;

    public DMesh3 MakeDMesh() {
      var m = new DMesh3(WantNormals);
      foreach (var v in vertices) m.AppendVertex(v);
      foreach (var t in triangles) m.AppendTriangle(Oriented(t));
      return m;
    }

    /// <summary>Normals (when wanted) are area-weighted vertex normals of the oriented triangles.</summary>
    public SimpleMesh MakeSimpleMesh() {
      var m = new SimpleMesh();
      var normals = new Vector3d[vertices.Length];
      foreach (var v in vertices) m.Vertices.AddRange(new[] { (float)v.x, (float)v.y, (float)v.z });
      foreach (var t in triangles.Select(Oriented)) {
        m.Triangles.AddRange(new[] { t.a, t.b, t.c });
        var n = Vector3d.Cross(vertices[t.b] - vertices[t.a], vertices[t.c] - vertices[t.a]);
        for (int j = 0; j < 3; j++) normals[t[j]] += n;
      }
      if (WantNormals)
        foreach (var n in normals.Select(n => n.Normalized)) m.Normals.AddRange(new[] { (float)n.x, (float)n.y, (float)n.z });
      return m;
    }
  }

  /// <summary>A Width (x) by Height (z) rectangle centred at the origin in the XZ plane.</summary>
  public class TrivialRectGenerator : MeshGenerator {
    public double Width = 1, Height = 1;

    public override MeshGenerator Generate() {
      double w = Width / 2, h = Height / 2;
      vertices = new[] { new Vector3d(-w, 0, -h), new Vector3d(w, 0, -h), new Vector3d(w, 0, h), new Vector3d(-w, 0, h) };
      triangles = new[] { new Index3i(0, 2, 1), new Index3i(0, 3, 2) };
      return this;
    }
  }

  /// <summary>
  /// A cylinder along +Y from 0 to Height with caps, swept from StartAngleDeg to EndAngleDeg in
  /// Slices steps (angle a at (r cos a, y, r sin a)). A sweep short of 360 degrees leaves the
  /// flat side open.
  /// </summary>
  public class CappedCylinderGenerator : MeshGenerator {
    public double BaseRadius = 1, TopRadius = 1, Height = 1;
    public int Slices = 16;
    public double StartAngleDeg = 0, EndAngleDeg = 360;

    public override MeshGenerator Generate() {
      var full = Math.Abs(EndAngleDeg - StartAngleDeg) >= 360 - 1e-9;
      var n = full ? Slices : Slices + 1;
      var v = new List<Vector3d>();
      for (int ring = 0; ring < 2; ring++)
        for (int k = 0; k < n; k++) {
          var a = (StartAngleDeg + (EndAngleDeg - StartAngleDeg) * k / Slices) * Math.PI / 180;
          var r = ring == 0 ? BaseRadius : TopRadius;
          v.Add(new Vector3d(r * Math.Cos(a), ring * Height, r * Math.Sin(a)));
        }
      int cb = v.Count, ct = v.Count + 1;
      v.Add(Vector3d.Zero);
      v.Add(new Vector3d(0, Height, 0));
      var t = new List<Index3i>();
      for (int k = 0; k < Slices; k++) {
        var k1 = (k + 1) % n;
        t.Add(new Index3i(k, n + k1, k1));
        t.Add(new Index3i(k, n + k, n + k1));
        t.Add(new Index3i(cb, k, k1));
        t.Add(new Index3i(ct, n + k1, n + k));
      }
      vertices = v.ToArray();
      triangles = t.ToArray();
      return this;
    }
  }

  /// <summary>Sweeps a 2-D polygon along a curve, with frames carried along by parallel transport.</summary>
  public class TubeGenerator : MeshGenerator {
    public DCurve3 Curve;
    public Polygon2d Polygon;
    public bool Capped = true;
    public bool ClosedLoop = false;

    public TubeGenerator(DCurve3 curve, Polygon2d polygon) { Curve = curve; Polygon = polygon; }

    public override MeshGenerator Generate() {
      var shape = new Polygon2d(Polygon.Vertices);
      if (shape.IsClockwise) shape.Reverse();
      int n = Curve.VertexCount, m = shape.VertexCount;
      var path = new DCurve3(Curve.Vertices, ClosedLoop);
      var v = new List<Vector3d>();
      var normal = Vector3d.Zero;
      for (int i = 0; i < n; i++) {
        var tangent = path.Tangent(i);
        normal = normal - tangent * normal.Dot(tangent);
        if (normal.LengthSquared < 1e-12) {
          var axis = Math.Abs(tangent.x) < 0.9 ? Vector3d.AxisX : Vector3d.AxisY;
          normal = axis - tangent * axis.Dot(tangent);
        }
        normal = normal.Normalized;
        var binormal = Vector3d.Cross(tangent, normal);
        foreach (var p in shape.Vertices) v.Add(path.GetVertex(i) + normal * p.x + binormal * p.y);
      }
      var t = new List<Index3i>();
      var rings = ClosedLoop ? n : n - 1;
      for (int i = 0; i < rings; i++) {
        int r0 = i * m, r1 = (i + 1) % n * m;
        for (int k = 0; k < m; k++) {
          var k1 = (k + 1) % m;
          t.Add(new Index3i(r0 + k, r0 + k1, r1 + k1));
          t.Add(new Index3i(r0 + k, r1 + k1, r1 + k));
        }
      }
      if (Capped && !ClosedLoop && n > 1) {
        int c0 = v.Count, c1 = v.Count + 1, last = (n - 1) * m;
        v.Add(path.GetVertex(0));
        v.Add(path.GetVertex(n - 1));
        for (int k = 0; k < m; k++) {
          var k1 = (k + 1) % m;
          t.Add(new Index3i(c0, k1, k));
          t.Add(new Index3i(c1, last + k, last + k1));
        }
      }
      vertices = v.ToArray();
      triangles = t.ToArray();
      return this;
    }
  }

  /// <summary>The polygon (with holes) triangulated in the XY plane at z = 0.</summary>
  public class TriangulatedPolygonGenerator : MeshGenerator {
    public GeneralPolygon2d Polygon;

    public override MeshGenerator Generate() {
      Polygon.Triangulate(out var points, out var tris);
      vertices = points.Select(p => new Vector3d(p.x, p.y, 0)).ToArray();
      triangles = tris.ToArray();
      return this;
    }
  }
}
