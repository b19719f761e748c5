/*
 * Stand-in for HelixToolkit's geometry types, written from their callers in this repo.
 * Real work: setting Positions (or UpdateBounds/UpdateVertices) recomputes Bound and
 * BoundingSphere; MeshGeometry3D.HitTest casts a ray against every triangle (brute force, nearest
 * hit); the "octree" answers nearest-point queries: on a mesh surface by brute force over the
 * triangles, in a point cloud through a uniform grid (HitTestResult.Tag is the point index).
 * Plain stand-ins: OctreeParameter (kept, unused), UpdateTriangles (nothing to re-upload).
 */
using System;
using System.Collections.Generic;
using SharpDX;

namespace HelixToolkit.SharpDX.Core {
  public interface IRenderMatrices { }

  public class HitTestContext {
    public HitTestContext(IRenderMatrices metrices, ref Ray rayWS) {
      RenderMatrices = metrices;
      RayWS = rayWS;
    }

    public IRenderMatrices RenderMatrices { get; }
    public Ray RayWS { get; set; }
  }

  public class HitTestResult {
    public double Distance { get; set; }
    public object ModelHit { get; set; }
    public Vector3 PointHit { get; set; }
    public Vector3 NormalAtHit { get; set; }
    public object Tag { get; set; }
    public Geometry3D Geometry { get; set; }
    public Tuple<int, int, int> TriangleIndices { get; set; }
    public bool IsValid { get; set; }
  }

  public class OctreeBuildParameter {
    public float MinimumOctantSize { get; set; } = 1f;
  }

  public abstract class Geometry3D {
    private Vector3Collection positions;
    internal int Version;

    public Vector3Collection Positions { get => positions; set { positions = value; UpdateBounds(); } }
    public IntCollection Indices { get; set; }
    public Color4Collection Colors { get; set; }
    public BoundingBox Bound { get; set; }
    public BoundingSphere BoundingSphere { get; set; }
    public OctreeBuildParameter OctreeParameter { get; } = new OctreeBuildParameter();
    private GeometryOctree octree;
    /// <summary>Always there: the queries read the geometry as it is (the point grid is rebuilt when positions change).</summary>
    public GeometryOctree Octree => octree ??= new GeometryOctree(this);

    public void UpdateBounds() {
      Version++;
      var p = positions;
      if (p == null || p.Count == 0) {
        Bound = default;
        BoundingSphere = default;
        return;
      }
      var min = new Vector3(float.MaxValue);
      var max = new Vector3(float.MinValue);
      for (var i = 0; i < p.Count; i++) {
        min = Vector3.Min(min, p[i]);
        max = Vector3.Max(max, p[i]);
      }
      Bound = new BoundingBox(min, max);
      var c = (min + max) * 0.5f;
      var r2 = 0f;
      for (var i = 0; i < p.Count; i++) r2 = Math.Max(r2, Vector3.DistanceSquared(c, p[i]));
      BoundingSphere = new BoundingSphere(c, MathF.Sqrt(r2));
    }

    /// <summary>Positions were edited in place: bounds and the point grid follow.</summary>
    public void UpdateVertices() => UpdateBounds();

    /// <summary>Nothing is uploaded to a GPU here, so there is nothing to refresh.</summary>
    public void UpdateTriangles() { }

    /// <summary>
    /// HelixToolkit builds the geometry's octree here when there is none or force is set. This stub
    /// builds nothing; force only marks the point grid stale, and the next nearest-point query
    /// rebuilds it.
    /// </summary>
    public void UpdateOctree(bool force = false) {
      if (force) Octree.Invalidate();
    }

    /// <summary>
    /// Only MeshGeometry3D overrides this in this stub, so points and lines never report a hit. In
    /// HelixToolkit, PointGeometry3D and LineGeometry3D test the ray against their points and
    /// segments.
    /// </summary>
    public virtual bool HitTest(HitTestContext context, Matrix modelMatrix, ref List<HitTestResult> hits, object originalSource) => false;
  }

  public class PointGeometry3D : Geometry3D { }

  public class LineGeometry3D : Geometry3D { }

  public class MeshGeometry3D : Geometry3D {
    /// <summary>Kept for callers; the brute-force hit test needs no scaling of small triangles.</summary>
    public static bool EnableSmallTriangleHitTestScaling { get; set; } = true;

    public Vector3Collection Normals { get; set; }
    public IntCollection TriangleIndices { get => Indices; set => Indices = value; }

    /// <summary>Casts context.RayWS (world space) at the mesh placed by modelMatrix; adds the nearest hit.</summary>
    public override bool HitTest(HitTestContext context, Matrix modelMatrix, ref List<HitTestResult> hits, object originalSource) {
      var p = Positions;
      var idx = Indices;
      if (context == null || p == null || idx == null) return false;
      var rayWS = context.RayWS;
      var inv = Matrix.Invert(modelMatrix);
      var ray = new Ray(Vector3.TransformCoordinate(rayWS.Position, inv), Vector3.TransformNormal(rayWS.Direction, inv));
      var best = -1;
      var bestT = float.MaxValue;
      for (var t = 0; t + 2 < idx.Count; t += 3) {
        if (RayTriangle(ref ray, p[idx[t]], p[idx[t + 1]], p[idx[t + 2]], out var d) && d < bestT) {
          bestT = d;
          best = t;
        }
      }
      if (best < 0) return false;
      var hitWS = Vector3.TransformCoordinate(ray.Position + ray.Direction * bestT, modelMatrix);
      var n = Vector3.TransformNormal(FaceNormal(best), Matrix.Transpose(inv));
      hits ??= new List<HitTestResult>();
      hits.Add(new HitTestResult {
        Distance = (hitWS - rayWS.Position).Length(), PointHit = hitWS, NormalAtHit = Vector3.Normalize(n),
        ModelHit = originalSource, Geometry = this, Tag = best / 3, IsValid = true,
        TriangleIndices = Tuple.Create(idx[best], idx[best + 1], idx[best + 2])
      });
      return true;
    }

    internal Vector3 FaceNormal(int t) {
      var p = Positions;
      var a = p[Indices[t]];
      return Vector3.Normalize(Vector3.Cross(p[Indices[t + 1]] - a, p[Indices[t + 2]] - a));
    }

    /// <summary>Nearest point on the surface by brute force over all triangles.</summary>
    internal HitTestResult NearestOnSurface(Vector3 q) {
      var p = Positions;
      var idx = Indices;
      if (p == null || idx == null) return null;
      var best = -1;
      var bestSq = float.MaxValue;
      var bestPoint = Vector3.Zero;
      for (var t = 0; t + 2 < idx.Count; t += 3) {
        var c = ClosestPointOnTriangle(q, p[idx[t]], p[idx[t + 1]], p[idx[t + 2]]);
        var d = Vector3.DistanceSquared(c, q);
        if (d < bestSq) {
          bestSq = d;
          best = t;
          bestPoint = c;
        }
      }
      if (best < 0) return null;
      return new HitTestResult {
        Distance = MathF.Sqrt(bestSq), PointHit = bestPoint, NormalAtHit = FaceNormal(best), Geometry = this,
        Tag = best / 3, IsValid = true, TriangleIndices = Tuple.Create(idx[best], idx[best + 1], idx[best + 2])
      };
    }

    /// <summary>Möller–Trumbore, both sides; t is along ray.Direction (not normalised).</summary>
    internal static bool RayTriangle(ref Ray r, Vector3 a, Vector3 b, Vector3 c, out float t) {
      t = 0;
      var e1 = b - a;
      var e2 = c - a;
      var pv = Vector3.Cross(r.Direction, e2);
      var det = Vector3.Dot(e1, pv);
      if (det == 0) return false;
      var inv = 1f / det;
      var tv = r.Position - a;
      var u = Vector3.Dot(tv, pv) * inv;
      if (u < 0 || u > 1) return false;
      var qv = Vector3.Cross(tv, e1);
      var v = Vector3.Dot(r.Direction, qv) * inv;
      if (v < 0 || u + v > 1) return false;
      t = Vector3.Dot(e2, qv) * inv;
      return t >= 0;
    }

    /// <summary>Closest point to q on triangle abc, by the Voronoi regions of its corners and edges.</summary>
    internal static Vector3 ClosestPointOnTriangle(Vector3 q, Vector3 a, Vector3 b, Vector3 c) {
      var ab = b - a;
      var ac = c - a;
      var ap = q - a;
      float d1 = Vector3.Dot(ab, ap), d2 = Vector3.Dot(ac, ap);
      if (d1 <= 0 && d2 <= 0) return a;
      var bp = q - b;
      float d3 = Vector3.Dot(ab, bp), d4 = Vector3.Dot(ac, bp);
      if (d3 >= 0 && d4 <= d3) return b;
      var vc = d1 * d4 - d3 * d2;
      if (vc <= 0 && d1 >= 0 && d3 <= 0) return a + ab * (d1 / (d1 - d3));
      var cp = q - c;
      float d5 = Vector3.Dot(ab, cp), d6 = Vector3.Dot(ac, cp);
      if (d6 >= 0 && d5 <= d6) return c;
      var vb = d5 * d2 - d1 * d6;
      if (vb <= 0 && d2 >= 0 && d6 <= 0) return a + ac * (d2 / (d2 - d6));
      var va = d3 * d6 - d5 * d4;
      if (va <= 0 && d4 - d3 >= 0 && d5 - d6 >= 0) return b + (c - b) * ((d4 - d3) / (d4 - d3 + d5 - d6));
      var sum = va + vb + vc;
      return sum == 0 ? a : a + ab * (vb / sum) + ac * (vc / sum);
    }
  }

  /// <summary>
  /// Answers the nearest-point queries the callers make on Geometry3D.Octree. Each query adds at
  /// most one hit, the nearest one (within radius where one is given).
  /// </summary>
  public sealed class GeometryOctree {
    private readonly Geometry3D geometry;
    private Dictionary<(int, int, int), List<int>> cells;
    private float cellSize;
    private int builtVersion = -1;

    internal GeometryOctree(Geometry3D geometry) { this.geometry = geometry; }

    internal void Invalidate() => builtVersion = -1;

    public bool FindNearestPointFromPoint(HitTestContext context, ref Vector3 point, ref List<HitTestResult> result, int heuristicSearchFactor = 4)
      => AddNearest(point, float.PositiveInfinity, ref result);

    public bool FindNearestPointByPointAndSearchRadius(HitTestContext context, ref Vector3 point, float radius, ref List<HitTestResult> result)
      => AddNearest(point, radius, ref result);

    private bool AddNearest(Vector3 q, float radius, ref List<HitTestResult> result) {
      var hit = geometry is MeshGeometry3D mesh && mesh.Indices != null ? mesh.NearestOnSurface(q) : NearestPoint(q, radius);
      if (hit == null || hit.Distance > radius) return false;
      result ??= new List<HitTestResult>();
      result.Add(hit);
      return true;
    }

    private (int, int, int) Cell(Vector3 v) => ((int)MathF.Floor(v.X / cellSize), (int)MathF.Floor(v.Y / cellSize), (int)MathF.Floor(v.Z / cellSize));

    private HitTestResult NearestPoint(Vector3 q, float radius) {
      var p = geometry.Positions;
      if (p == null || p.Count == 0) return null;
      if (builtVersion != geometry.Version) {
        var size = geometry.Bound.Maximum - geometry.Bound.Minimum;
        cellSize = Math.Max(Math.Max(size.X, Math.Max(size.Y, size.Z)) / MathF.Cbrt(p.Count), 1e-6f);
        cells = new Dictionary<(int, int, int), List<int>>();
        for (var i = 0; i < p.Count; i++) {
          var key = Cell(p[i]);
          if (!cells.TryGetValue(key, out var list)) cells[key] = list = new List<int>();
          list.Add(i);
        }
        builtVersion = geometry.Version;
      }
      var best = -1;
      var bestSq = float.MaxValue;
      var span = 2.0 * radius / cellSize + 2;
      if (span * span * span > cells.Count) {
        for (var i = 0; i < p.Count; i++) Test(i);
      } else {
        var (x0, y0, z0) = Cell(q - new Vector3(radius));
        var (x1, y1, z1) = Cell(q + new Vector3(radius));
        for (var x = x0; x <= x1; x++)
          for (var y = y0; y <= y1; y++)
            for (var z = z0; z <= z1; z++)
              if (cells.TryGetValue((x, y, z), out var list)) foreach (var i in list) Test(i);
      }
      if (best < 0) return null;
      return new HitTestResult { Distance = MathF.Sqrt(bestSq), PointHit = p[best], Tag = best, Geometry = geometry, IsValid = true };

      void Test(int i) {
        var d = Vector3.DistanceSquared(p[i], q);
        if (d < bestSq) {
          bestSq = d;
          best = i;
        }
      }
    }
  }
}
