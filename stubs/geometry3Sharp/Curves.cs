/*
 * Stand-in for geometry3Sharp (namespace g3), written from its callers in this repo: 2-D polygons
 * with holes, the planar complex that nests closed outlines into solid regions, the ear-clipping
 * triangulation of a polygon with holes (each hole bridged to the outline first), 3-D curves and
 * projection onto a curve. All of it does real work; region simplification only drops vertices
 * that lie within the tolerance of the line through their neighbours.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace g3 {
  public class Polygon2d {
    public List<Vector2d> Vertices;

    public Polygon2d() { Vertices = new List<Vector2d>(); }
    public Polygon2d(IEnumerable<Vector2d> vertices) { Vertices = vertices.ToList(); }

    public int VertexCount => Vertices.Count;
    public Vector2d this[int i] { get => Vertices[i]; set => Vertices[i] = value; }

    public double SignedArea {
      get {
        double s = 0;
        for (int i = 0; i < Vertices.Count; i++) s += Vector2d.Cross(Vertices[i], Vertices[(i + 1) % Vertices.Count]);
        return s / 2;
      }
    }
    public double Area => Math.Abs(SignedArea);
    public bool IsClockwise => SignedArea < 0;
    public void Reverse() => Vertices.Reverse();

    /// <summary>Even-odd point-in-polygon test.</summary>
    public bool Contains(Vector2d p) {
      var inside = false;
      for (int i = 0, j = Vertices.Count - 1; i < Vertices.Count; j = i++) {
        Vector2d a = Vertices[i], b = Vertices[j];
        if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
      }
      return inside;
    }

    public void Transform(Func<Vector2d, Vector2d> f) {
      for (int i = 0; i < Vertices.Count; i++) Vertices[i] = f(Vertices[i]);
    }

    /// <summary>A counter-clockwise regular polygon around the origin.</summary>
    public static Polygon2d MakeCircle(double fRadius, int nSteps, double angleShiftRad = 0) =>
      new Polygon2d(Enumerable.Range(0, nSteps).Select(i => {
        var a = angleShiftRad + 2 * Math.PI * i / nSteps;
        return new Vector2d(fRadius * Math.Cos(a), fRadius * Math.Sin(a));
      }));
  }

  /// <summary>An outline (kept counter-clockwise) with holes (kept clockwise).</summary>
  public class GeneralPolygon2d {
    public Polygon2d Outer;
    public List<Polygon2d> Holes = new List<Polygon2d>();

    public GeneralPolygon2d(Polygon2d outer) {
      Outer = outer;
      if (Outer.IsClockwise) Outer.Reverse();
    }

    public void AddHole(Polygon2d hole) {
      if (!hole.IsClockwise) hole.Reverse();
      Holes.Add(hole);
    }

    public double Area => Outer.Area - Holes.Sum(h => h.Area);

    /// <summary>Maps every vertex in place; a mirroring map keeps the orientations above.</summary>
    public void Transform(Func<Vector2d, Vector2d> f) {
      Outer.Transform(f);
      if (Outer.IsClockwise) Outer.Reverse();
      foreach (var h in Holes) {
        h.Transform(f);
        if (!h.IsClockwise) h.Reverse();
      }
    }

    /// <summary>Triangulates by ear clipping after bridging each hole to the outline. Triangles are counter-clockwise.</summary>
    public void Triangulate(out List<Vector2d> points, out List<Index3i> triangles) {
      points = new List<Vector2d>(Outer.Vertices);
      var pts = points;
      var ring = Enumerable.Range(0, pts.Count).ToList();
      var holes = Holes.Select(h => {
        var start = pts.Count;
        pts.AddRange(h.Vertices);
        return Enumerable.Range(start, h.VertexCount).ToList();
      }).OrderByDescending(h => h.Max(i => pts[i].x)).ToList();
      for (int k = 0; k < holes.Count; k++) {
        var hole = holes[k];
        var mi = hole.IndexOf(hole.OrderByDescending(i => pts[i].x).First());
        var m = hole[mi];
        var others = holes.Skip(k).ToList();
        var bridge = Enumerable.Range(0, ring.Count)
          .OrderBy(r => (pts[ring[r]] - pts[m]).LengthSquared)
          .FirstOrDefault(r => !Crosses(pts, ring, pts[ring[r]], pts[m]) && others.All(h => !Crosses(pts, h, pts[ring[r]], pts[m])), -1);
        if (bridge < 0) continue;
        var splice = new List<int> { m };
        for (int i = 1; i < hole.Count; i++) splice.Add(hole[(mi + i) % hole.Count]);
        splice.Add(m);
        splice.Add(ring[bridge]);
        ring.InsertRange(bridge + 1, splice);
      }
      triangles = new List<Index3i>();
      while (ring.Count > 3) {
        var clipped = false;
        for (int i = 0; i < ring.Count && !clipped; i++) {
          int a = ring[(i + ring.Count - 1) % ring.Count], b = ring[i], c = ring[(i + 1) % ring.Count];
          if (Vector2d.Cross(pts[b] - pts[a], pts[c] - pts[b]) <= 1e-14) continue;
          if (ring.Any(r => r != a && r != b && r != c && Inside(pts[r], pts[a], pts[b], pts[c]))) continue;
          triangles.Add(new Index3i(a, b, c));
          ring.RemoveAt(i);
          clipped = true;
        }
        if (!clipped) ring.RemoveAt(0); // degenerate remainder: drop a vertex and go on
      }
      if (ring.Count == 3 && Vector2d.Cross(pts[ring[1]] - pts[ring[0]], pts[ring[2]] - pts[ring[1]]) > 1e-14)
        triangles.Add(new Index3i(ring[0], ring[1], ring[2]));
    }

    static bool Inside(Vector2d p, Vector2d a, Vector2d b, Vector2d c) =>
      Vector2d.Cross(b - a, p - a) > 0 && Vector2d.Cross(c - b, p - b) > 0 && Vector2d.Cross(a - c, p - c) > 0;

    // Whether segment pq properly crosses an edge of the closed ring (shared end points do not count).
    static bool Crosses(List<Vector2d> pts, List<int> ring, Vector2d p, Vector2d q) {
      for (int i = 0; i < ring.Count; i++) {
        Vector2d a = pts[ring[i]], b = pts[ring[(i + 1) % ring.Count]];
        double d1 = Vector2d.Cross(q - p, a - p), d2 = Vector2d.Cross(q - p, b - p);
        double d3 = Vector2d.Cross(b - a, p - a), d4 = Vector2d.Cross(b - a, q - a);
        if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0))) return true;
      }
      return false;
    }
  }

  /// <summary>Closed outlines, nested by containment into solid regions: even depth outlines, odd depth holes.</summary>
  public class PlanarComplex {
    public class SolidRegionInfo {
      public List<GeneralPolygon2d> Polygons = new List<GeneralPolygon2d>();
    }

    readonly List<Polygon2d> polygons = new List<Polygon2d>();

    public void Add(Polygon2d polygon) => polygons.Add(polygon);

    public SolidRegionInfo FindSolidRegions(double simplifyDeviationTol = 0.1) {
      var polys = polygons.Select(p => Simplify(p, simplifyDeviationTol)).Where(p => p.VertexCount >= 3 && p.Area > 0)
        .OrderByDescending(p => p.Area).ToList();
      var depth = new int[polys.Count];
      var region = new GeneralPolygon2d[polys.Count];
      var info = new SolidRegionInfo();
      for (int i = 0; i < polys.Count; i++) {
        var parent = -1;
        for (int j = i - 1; j >= 0 && parent < 0; j--)
          if (polys[j].Contains(polys[i][0])) parent = j;
        depth[i] = parent < 0 ? 0 : depth[parent] + 1;
        if (depth[i] % 2 == 0) {
          region[i] = new GeneralPolygon2d(new Polygon2d(polys[i].Vertices));
          info.Polygons.Add(region[i]);
        } else {
          region[parent].AddHole(new Polygon2d(polys[i].Vertices));
        }
      }
      return info;
    }

    // Drops vertices closer than tol to the segment between the last kept vertex and the next one.
    static Polygon2d Simplify(Polygon2d p, double tol) {
      var kept = new List<Vector2d>();
      var v = p.Vertices;
      for (int i = 0; i < v.Count; i++) {
        if (kept.Count == 0) { kept.Add(v[i]); continue; }
        var a = kept[kept.Count - 1];
        var b = v[(i + 1) % v.Count];
        var ab = b - a;
        var l = ab.Length;
        var d = l < 1e-12 ? (v[i] - a).Length : Math.Abs(Vector2d.Cross(ab, v[i] - a)) / l;
        if (d >= tol && (v[i] - a).Length >= tol) kept.Add(v[i]);
      }
      return new Polygon2d(kept);
    }
  }

  public class DCurve3 {
    public List<Vector3d> Vertices;
    public bool Closed;

    public DCurve3(IEnumerable<Vector3d> vertices, bool bClosed) { Vertices = vertices.ToList(); Closed = bClosed; }

    public int VertexCount => Vertices.Count;
    public Vector3d GetVertex(int i) => Vertices[i];
    public Vector3d Centroid => Vertices.Aggregate(Vector3d.Zero, (s, v) => s + v) / Math.Max(1, Vertices.Count);
    public int SegmentCount => Closed ? Vertices.Count : Math.Max(0, Vertices.Count - 1);

    /// <summary>Unit tangent at vertex i from its neighbours (one-sided at the ends of an open curve).</summary>
    public Vector3d Tangent(int i) {
      int n = Vertices.Count;
      int prev = Closed ? (i + n - 1) % n : Math.Max(0, i - 1);
      int next = Closed ? (i + 1) % n : Math.Min(n - 1, i + 1);
      return (Vertices[next] - Vertices[prev]).Normalized;
    }

    public Vector3d NearestPoint(Vector3d p) {
      if (Vertices.Count == 1) return Vertices[0];
      var best = Vertices.Count > 0 ? Vertices[0] : p;
      var bestD = double.MaxValue;
      for (int i = 0; i < SegmentCount; i++) {
        Vector3d a = Vertices[i], b = Vertices[(i + 1) % Vertices.Count], ab = b - a;
        var l = ab.LengthSquared;
        var t = l < 1e-300 ? 0 : Math.Clamp((p - a).Dot(ab) / l, 0, 1);
        var q = a + ab * t;
        var d = (q - p).LengthSquared;
        if (d < bestD) { bestD = d; best = q; }
      }
      return best;
    }
  }

  public interface IProjectionTarget {
    Vector3d Project(Vector3d vPoint, int identifier = -1);
  }

  public class DCurveProjectionTarget : IProjectionTarget {
    public DCurve3 Curve;
    public DCurveProjectionTarget(DCurve3 curve) { Curve = curve; }
    public Vector3d Project(Vector3d vPoint, int identifier = -1) => Curve.NearestPoint(vPoint);
  }
}
