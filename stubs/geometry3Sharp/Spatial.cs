/*
 * Stand-in for geometry3Sharp (namespace g3), written from its callers in this repo: implicit
 * functions, the nearest-triangle tree, point-triangle queries, iso-surface extraction and the
 * faces enclosed by a curve on a mesh.
 * Real work: DMeshAABBTree3 (a bounding-box hierarchy; the nearest-vertex query is brute force),
 * MeshQueries, ImplicitOffset3d, and MarchingCubes, which extracts the iso-surface by marching
 * tetrahedra (six per cube) instead of the cube case tables.
 * Simple approximation: MeshFacesFromLoop takes the triangles nearest to points sampled along the
 * curve as the path (joined through neighbouring triangles where they do not touch) and floods the
 * interior from the seed triangle without crossing the path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace g3 {
  public interface ImplicitFunction3d {
    double Value(ref Vector3d pt);
  }

  public interface BoundedImplicitFunction3d : ImplicitFunction3d {
    AxisAlignedBox3d Bounds();
  }

  /// <summary>A minus Offset: the surface of A moved outwards by Offset.</summary>
  public class ImplicitOffset3d : ImplicitFunction3d {
    public ImplicitFunction3d A;
    public double Offset;
    public double Value(ref Vector3d pt) => A.Value(ref pt) - Offset;
  }

  public interface ISpatial {
    int FindNearestTriangle(Vector3d p, double fMaxDist = double.MaxValue);
  }

  public static class MeshQueries {
    public static DistPoint3Triangle3 TriangleDistance(DMesh3 mesh, int ti, Vector3d point) {
      var t = mesh.GetTriangle(ti);
      return new DistPoint3Triangle3(point, new Triangle3d(mesh.GetVertex(t.a), mesh.GetVertex(t.b), mesh.GetVertex(t.c))).Compute();
    }
  }

  public class DMeshAABBTree3 : ISpatial {
    struct Node {
      public AxisAlignedBox3d Box;
      public int Left, Right, Start, Count;
    }

    public DMesh3 Mesh;
    readonly List<Node> nodes = new List<Node>();
    int[] tris = new int[0];
    double[] keys;

    public DMeshAABBTree3(DMesh3 mesh, bool autoBuild = false) {
      Mesh = mesh;
      if (autoBuild) Build();
    }

    public void Build() {
      nodes.Clear();
      tris = Mesh.TriangleIndices().ToArray();
      keys = new double[tris.Length];
      if (tris.Length > 0) BuildNode(0, tris.Length);
    }

    int BuildNode(int start, int count) {
      var box = AxisAlignedBox3d.Empty;
      for (int i = start; i < start + count; i++) {
        var t = Mesh.GetTriangle(tris[i]);
        box.Contain(Mesh.GetVertex(t.a));
        box.Contain(Mesh.GetVertex(t.b));
        box.Contain(Mesh.GetVertex(t.c));
      }
      var id = nodes.Count;
      nodes.Add(new Node { Box = box, Left = -1, Right = -1, Start = start, Count = count });
      if (count <= 8) return id;
      var axis = box.Width >= box.Height && box.Width >= box.Depth ? 0 : box.Height >= box.Depth ? 1 : 2;
      for (int i = start; i < start + count; i++) keys[i] = Mesh.GetTriCentroid(tris[i])[axis];
      Array.Sort(keys, tris, start, count);
      var left = BuildNode(start, count / 2);
      var right = BuildNode(start + count / 2, count - count / 2);
      nodes[id] = new Node { Box = box, Left = left, Right = right, Start = start, Count = count };
      return id;
    }

    /// <summary>The triangle nearest to p within fMaxDist, or -1.</summary>
    public int FindNearestTriangle(Vector3d p, double fMaxDist = double.MaxValue) {
      if (nodes.Count == 0) Build();
      var best = fMaxDist >= double.MaxValue ? double.MaxValue : fMaxDist * fMaxDist;
      var bestT = -1;
      if (nodes.Count > 0) Search(0, p, ref best, ref bestT);
      return bestT;
    }

    void Search(int id, Vector3d p, ref double best, ref int bestT) {
      var node = nodes[id];
      if (node.Box.DistanceSquared(p) >= best) return;
      if (node.Left < 0) {
        for (int i = node.Start; i < node.Start + node.Count; i++) {
          var d = MeshQueries.TriangleDistance(Mesh, tris[i], p).DistanceSquared;
          if (d < best) { best = d; bestT = tris[i]; }
        }
        return;
      }
      var dl = nodes[node.Left].Box.DistanceSquared(p);
      var dr = nodes[node.Right].Box.DistanceSquared(p);
      Search(dl <= dr ? node.Left : node.Right, p, ref best, ref bestT);
      Search(dl <= dr ? node.Right : node.Left, p, ref best, ref bestT);
    }

    /// <summary>The vertex nearest to p within fMaxDist, or -1 (brute force).</summary>
    public int FindNearestVertex(Vector3d p, double fMaxDist = double.MaxValue) {
      var best = fMaxDist >= double.MaxValue ? double.MaxValue : fMaxDist * fMaxDist;
      var bestV = -1;
      foreach (var v in Mesh.VertexIndices()) {
        var d = (Mesh.GetVertex(v) - p).LengthSquared;
        if (d < best) { best = d; bestV = v; }
      }
      return bestV;
    }
  }

  /// <summary>The triangles along a closed curve on a mesh (PathTriangles) and the ones it encloses (InteriorTriangles, path included).</summary>
  public class MeshFacesFromLoop {
    public DMesh3 Mesh;
    public int[] PathTriangles;
    public int[] InteriorTriangles;

    public MeshFacesFromLoop(DMesh3 mesh, DCurve3 curve, ISpatial spatial, int seedTri = -1) {
      Mesh = mesh;
      var edgeSample = mesh.EdgeIndices().Take(1000).Select(e => {
        var ev = mesh.GetEdgeV(e);
        return (mesh.GetVertex(ev.a) - mesh.GetVertex(ev.b)).Length;
      }).DefaultIfEmpty(1).Average();
      var step = Math.Max(edgeSample * 0.25, 1e-9);
      var path = new List<int>();
      var n = curve.VertexCount;
      for (int i = 0; i < curve.SegmentCount; i++) {
        Vector3d a = curve.GetVertex(i), b = curve.GetVertex((i + 1) % n);
        var k = Math.Max(1, (int)Math.Ceiling((b - a).Length / step));
        for (int s = 0; s < k; s++) Append(path, spatial.FindNearestTriangle(a + (b - a) * ((double)s / k)));
      }
      if (curve.Closed && path.Count > 1) Append(path, path[0]);
      var onPath = new HashSet<int>(path);
      PathTriangles = onPath.ToArray();
      var inside = new HashSet<int>(onPath);
      if (seedTri < 0) seedTri = spatial.FindNearestTriangle(curve.Centroid);
      if (seedTri >= 0 && !onPath.Contains(seedTri)) {
        var stack = new Stack<int>();
        stack.Push(seedTri);
        inside.Add(seedTri);
        while (stack.Count > 0)
          foreach (var t in mesh.TriTrianglesItr(stack.Pop()))
            if (inside.Add(t)) stack.Push(t);
      }
      InteriorTriangles = inside.ToArray();
    }

    // Adds t to the path, first joining it to the last one through the fewest neighbouring triangles.
    void Append(List<int> path, int t) {
      if (t < 0 || (path.Count > 0 && path[path.Count - 1] == t)) return;
      if (path.Count > 0) {
        var from = path[path.Count - 1];
        var prev = new Dictionary<int, int> { [from] = -1 };
        var queue = new Queue<int>();
        queue.Enqueue(from);
        while (queue.Count > 0 && !prev.ContainsKey(t) && prev.Count < 2000) {
          var current = queue.Dequeue();
          foreach (var u in Mesh.TriTrianglesItr(current))
            if (prev.TryAdd(u, current)) queue.Enqueue(u);
        }
        if (prev.ContainsKey(t)) {
          var between = new List<int>();
          for (var u = prev[t]; u != from; u = prev[u]) between.Add(u);
          between.Reverse();
          path.AddRange(between);
        }
      }
      path.Add(t);
    }
  }

  /// <summary>
  /// Extracts the surface Implicit = IsoValue within Bounds on a grid of CubeSize, by marching
  /// tetrahedra. Triangles face towards larger values (outwards for a signed distance).
  /// </summary>
  public class MarchingCubes {
    public ImplicitFunction3d Implicit;
    public AxisAlignedBox3d Bounds;
    public double CubeSize = 0.1;
    public double IsoValue = 0;
    public DMesh3 Mesh;

    static readonly int[,] Corners = { { 0, 0, 0 }, { 1, 0, 0 }, { 1, 1, 0 }, { 0, 1, 0 }, { 0, 0, 1 }, { 1, 0, 1 }, { 1, 1, 1 }, { 0, 1, 1 } };
    static readonly int[,] Tets = { { 0, 5, 1, 6 }, { 0, 1, 2, 6 }, { 0, 2, 3, 6 }, { 0, 3, 7, 6 }, { 0, 7, 4, 6 }, { 0, 4, 5, 6 } };

    public void Generate() {
      Mesh = new DMesh3();
      int nx = Math.Max(1, (int)Math.Ceiling(Bounds.Width / CubeSize));
      int ny = Math.Max(1, (int)Math.Ceiling(Bounds.Height / CubeSize));
      int nz = Math.Max(1, (int)Math.Ceiling(Bounds.Depth / CubeSize));
      long Id(int i, int j, int k) => i + (nx + 1L) * (j + (ny + 1L) * k);
      Vector3d At(long id) => Bounds.Min + new Vector3d(id % (nx + 1), id / (nx + 1) % (ny + 1), id / ((nx + 1L) * (ny + 1))) * CubeSize;
      var f = new double[(nx + 1L) * (ny + 1) * (nz + 1)];
      Parallel.For(0, nz + 1, k => {
        for (int j = 0; j <= ny; j++)
          for (int i = 0; i <= nx; i++) {
            var p = At(Id(i, j, k));
            f[Id(i, j, k)] = Implicit.Value(ref p);
          }
      });
      var edgeVertex = new Dictionary<(long, long), int>();
      int Cut(long a, long b) {
        if (a > b) (a, b) = (b, a);
        if (!edgeVertex.TryGetValue((a, b), out var v)) {
          var t = (IsoValue - f[a]) / (f[b] - f[a]);
          edgeVertex[(a, b)] = v = Mesh.AppendVertex(At(a) + (At(b) - At(a)) * t);
        }
        return v;
      }
      // Oriented on the edge midpoints, which never degenerate, then made of the cut points.
      void Triangle((long, long) a, (long, long) b, (long, long) c, Vector3d outwards) {
        Vector3d Mid((long, long) e) => (At(e.Item1) + At(e.Item2)) * 0.5;
        if (Vector3d.Cross(Mid(b) - Mid(a), Mid(c) - Mid(a)).Dot(outwards) < 0) (b, c) = (c, b);
        int va = Cut(a.Item1, a.Item2), vb = Cut(b.Item1, b.Item2), vc = Cut(c.Item1, c.Item2);
        if (va != vb && vb != vc && va != vc) Mesh.AppendTriangle(va, vb, vc);
      }
      var ids = new long[8];
      for (int k = 0; k < nz; k++)
        for (int j = 0; j < ny; j++)
          for (int i = 0; i < nx; i++) {
            int below = 0;
            for (int c = 0; c < 8; c++) {
              ids[c] = Id(i + Corners[c, 0], j + Corners[c, 1], k + Corners[c, 2]);
              if (f[ids[c]] < IsoValue) below++;
            }
            if (below == 0 || below == 8) continue;
            for (int t = 0; t < 6; t++) {
              var inside = new List<long>();
              var outside = new List<long>();
              for (int q = 0; q < 4; q++) {
                var id = ids[Tets[t, q]];
                (f[id] < IsoValue ? inside : outside).Add(id);
              }
              if (inside.Count == 0 || outside.Count == 0) continue;
              var dir = outside.Aggregate(Vector3d.Zero, (s, id) => s + At(id)) / outside.Count
                      - inside.Aggregate(Vector3d.Zero, (s, id) => s + At(id)) / inside.Count;
              if (inside.Count == 1)
                Triangle((inside[0], outside[0]), (inside[0], outside[1]), (inside[0], outside[2]), dir);
              else if (outside.Count == 1)
                Triangle((inside[0], outside[0]), (inside[1], outside[0]), (inside[2], outside[0]), dir);
              else {
                Triangle((inside[0], outside[0]), (inside[0], outside[1]), (inside[1], outside[1]), dir);
                Triangle((inside[0], outside[0]), (inside[1], outside[1]), (inside[1], outside[0]), dir);
              }
            }
          }
    }
  }
}
