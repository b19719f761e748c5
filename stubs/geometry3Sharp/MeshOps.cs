/*
 * Stand-in for geometry3Sharp (namespace g3), written from its callers in this repo: boundary
 * loops, face and vertex selections, submeshes, connected components, extrusion of loops, faces
 * and whole meshes, hole filling, plane cut and uniform Laplacian smoothing. All of it does real
 * work; the hole fillers (SimpleHoleFiller and gs.MinimalHoleFill) both fill with a fan around the
 * loop's centroid.
 *
 * Loops run in the direction their triangles run the boundary edges; the new triangles made here
 * run those edges the other way, so orientation stays consistent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace g3 {
  public class EdgeLoop {
    public DMesh3 Mesh;
    public int[] Vertices;
    public int[] Edges;

    public EdgeLoop(DMesh3 mesh, int[] vertices, int[] edges) { Mesh = mesh; Vertices = vertices; Edges = edges; }

    public static EdgeLoop FromVertices(DMesh3 mesh, int[] vertices) =>
      new EdgeLoop(mesh, vertices, vertices.Select((v, i) => mesh.FindEdge(v, vertices[(i + 1) % vertices.Length])).ToArray());

    public int VertexCount => Vertices.Length;
    public Vector3d GetVertex(int i) => Mesh.GetVertex(Vertices[i]);

    /// <summary>The index in this loop of the vertex nearest to p.</summary>
    public int FindNearestVertex(Vector3d p) {
      int best = -1;
      double bestD = double.MaxValue;
      for (int i = 0; i < Vertices.Length; i++) {
        var d = (GetVertex(i) - p).LengthSquared;
        if (d < bestD) { bestD = d; best = i; }
      }
      return best;
    }

    // Adds the strip between loop a and loop b (same length, b[i] made from a[i]).
    internal static void Stitch(DMesh3 mesh, int[] a, int[] b) {
      for (int i = 0; i < a.Length; i++) {
        int j = (i + 1) % a.Length;
        mesh.AppendTriangle(a[j], a[i], b[i]);
        mesh.AppendTriangle(a[j], b[i], b[j]);
      }
    }
  }

  public class MeshBoundaryLoops : IEnumerable<EdgeLoop> {
    public enum SpanBehaviors { Ignore, Abort }

    public DMesh3 Mesh;
    public List<EdgeLoop> Loops = new List<EdgeLoop>();
    /// <summary>When set, only boundary edges it accepts are followed.</summary>
    public Func<int, bool> EdgeFilterF;
    /// <summary>Open chains (left by the filter) are dropped, or make Compute fail with Abort.</summary>
    public SpanBehaviors SpanBehavior = SpanBehaviors.Ignore;

    public MeshBoundaryLoops(DMesh3 mesh, bool bAutoCompute = true) {
      Mesh = mesh;
      if (bAutoCompute) Compute();
    }

    public int Count => Loops.Count;
    public EdgeLoop this[int i] => Loops[i];
    public IEnumerator<EdgeLoop> GetEnumerator() => Loops.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public bool Compute() {
      Loops.Clear();
      var outgoing = new Dictionary<int, List<int>>();
      var order = new List<int>();
      foreach (var e in Mesh.EdgeIndices()) {
        if (!Mesh.IsBoundaryEdge(e) || (EdgeFilterF != null && !EdgeFilterF(e))) continue;
        var a = Mesh.GetOrientedBoundaryEdgeV(e).a;
        if (!outgoing.TryGetValue(a, out var list)) outgoing[a] = list = new List<int>();
        list.Add(e);
        order.Add(e);
      }
      var used = new HashSet<int>();
      foreach (var start in order) {
        if (used.Contains(start)) continue;
        var verts = new List<int>();
        var loopEdges = new List<int>();
        var e = start;
        var closed = false;
        while (e >= 0) {
          used.Add(e);
          var ab = Mesh.GetOrientedBoundaryEdgeV(e);
          verts.Add(ab.a);
          loopEdges.Add(e);
          if (ab.b == verts[0]) { closed = true; break; }
          e = outgoing.TryGetValue(ab.b, out var next) ? next.FirstOrDefault(x => !used.Contains(x), -1) : -1;
        }
        if (closed) Loops.Add(new EdgeLoop(Mesh, verts.ToArray(), loopEdges.ToArray()));
        else if (SpanBehavior == SpanBehaviors.Abort) return false;
      }
      return true;
    }
  }

  public class MeshVertexSelection : IEnumerable<int> {
    public DMesh3 Mesh;
    readonly HashSet<int> selected = new HashSet<int>();

    public MeshVertexSelection(DMesh3 mesh) { Mesh = mesh; }

    /// <summary>The vertices of the selected faces.</summary>
    public MeshVertexSelection(DMesh3 mesh, MeshFaceSelection faces) : this(mesh) {
      foreach (var t in faces) {
        var tv = mesh.GetTriangle(t);
        Select(new[] { tv.a, tv.b, tv.c });
      }
    }

    public int Count => selected.Count;
    public bool IsSelected(int v) => selected.Contains(v);
    public void Select(int v) => selected.Add(v);
    public void Select(IEnumerable<int> vertices) { foreach (var v in vertices) selected.Add(v); }
    public IEnumerator<int> GetEnumerator() => selected.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public class MeshFaceSelection : IEnumerable<int> {
    public DMesh3 Mesh;
    readonly HashSet<int> selected = new HashSet<int>();

    public MeshFaceSelection(DMesh3 mesh) { Mesh = mesh; }

    /// <summary>The triangles with at least minVerticesInTriangle vertices in the vertex selection.</summary>
    public MeshFaceSelection(DMesh3 mesh, MeshVertexSelection vertices, int minVerticesInTriangle = 1) : this(mesh) {
      foreach (var t in mesh.TriangleIndices()) {
        var tv = mesh.GetTriangle(t);
        var n = (vertices.IsSelected(tv.a) ? 1 : 0) + (vertices.IsSelected(tv.b) ? 1 : 0) + (vertices.IsSelected(tv.c) ? 1 : 0);
        if (n >= minVerticesInTriangle) selected.Add(t);
      }
    }

    public int Count => selected.Count;
    public bool IsSelected(int t) => selected.Contains(t);
    public void Select(int t) => selected.Add(t);
    public void Select(IEnumerable<int> triangles) { foreach (var t in triangles) selected.Add(t); }

    /// <summary>Adds every triangle touching a vertex of a selected triangle.</summary>
    public void ExpandToOneRingNeighbours() {
      foreach (var t in selected.ToArray()) {
        var tv = Mesh.GetTriangle(t);
        for (int j = 0; j < 3; j++) Select(Mesh.VtxTrianglesItr(tv[j]));
      }
    }

    public IEnumerator<int> GetEnumerator() => selected.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  /// <summary>A new mesh made of the given triangles of a base mesh.</summary>
  public class DSubmesh3 {
    public DMesh3 BaseMesh, SubMesh;
    public Dictionary<int, int> BaseToSubV = new Dictionary<int, int>();

    public DSubmesh3(DMesh3 mesh, IEnumerable<int> triangles, int nComputeLevel = 0) {
      BaseMesh = mesh;
      SubMesh = new DMesh3();
      foreach (var t in triangles) {
        var tv = mesh.GetTriangle(t);
        for (int j = 0; j < 3; j++)
          if (!BaseToSubV.ContainsKey(tv[j])) BaseToSubV[tv[j]] = SubMesh.AppendVertex(mesh.GetVertex(tv[j]));
        SubMesh.AppendTriangle(BaseToSubV[tv.a], BaseToSubV[tv.b], BaseToSubV[tv.c]);
      }
    }
  }

  public static class MeshConnectedComponents {
    /// <summary>One mesh per set of triangles connected through shared edges.</summary>
    public static DMesh3[] Separate(DMesh3 mesh) {
      var seen = new HashSet<int>();
      var parts = new List<DMesh3>();
      foreach (var seed in mesh.TriangleIndices()) {
        if (!seen.Add(seed)) continue;
        var component = new List<int>();
        var stack = new Stack<int>();
        stack.Push(seed);
        while (stack.Count > 0) {
          var t = stack.Pop();
          component.Add(t);
          foreach (var n in mesh.TriTrianglesItr(t))
            if (seen.Add(n)) stack.Push(n);
        }
        parts.Add(new DSubmesh3(mesh, component).SubMesh);
      }
      return parts.ToArray();
    }
  }

  /// <summary>Adds a ring of new vertices (PositionF of each loop vertex) joined to the loop by a strip.</summary>
  public class MeshExtrudeLoop {
    public DMesh3 Mesh;
    public EdgeLoop Loop, NewLoop;
    /// <summary>(position, vertex normal, vertex id) to new position.</summary>
    public Func<Vector3d, Vector3d, int, Vector3d> PositionF = (v, n, i) => v;

    public MeshExtrudeLoop(DMesh3 mesh, EdgeLoop loop) { Mesh = mesh; Loop = loop; }

    public bool Extrude(int group = -1) {
      var old = Loop.Vertices;
      var positions = old.Select(v => PositionF(Mesh.GetVertex(v), Mesh.GetVertexNormal(v), v)).ToArray();
      var added = positions.Select(p => Mesh.AppendVertex(p)).ToArray();
      EdgeLoop.Stitch(Mesh, old, added);
      NewLoop = EdgeLoop.FromVertices(Mesh, added);
      return true;
    }
  }

  /// <summary>Moves the selected faces onto new vertices (ExtrudedPositionF) and joins them to the rest by walls.</summary>
  public class MeshExtrudeFaces {
    public DMesh3 Mesh;
    public int[] Triangles;
    public Func<Vector3d, Vector3d, int, Vector3d> ExtrudedPositionF = (v, n, i) => v + n;

    public MeshExtrudeFaces(DMesh3 mesh, IEnumerable<int> triangles) { Mesh = mesh; Triangles = triangles.ToArray(); }

    /// <summary>Afterwards Triangles holds the moved faces, so a second call extrudes them again.</summary>
    public bool Extrude(int group = -1) {
      var selected = new HashSet<int>(Triangles);
      var border = new List<Index2i>();
      var map = new Dictionary<int, int>();
      foreach (var t in Triangles) {
        var tv = Mesh.GetTriangle(t);
        for (int j = 0; j < 3; j++) {
          var et = Mesh.GetEdgeT(Mesh.FindEdge(tv[j], tv[(j + 1) % 3]));
          var other = et.a == t ? et.b : et.a;
          if (other < 0 || !selected.Contains(other)) border.Add(new Index2i(tv[j], tv[(j + 1) % 3]));
        }
      }
      foreach (var v in Triangles.SelectMany(t => { var tv = Mesh.GetTriangle(t); return new[] { tv.a, tv.b, tv.c }; }).Distinct().ToArray())
        map[v] = Mesh.AppendVertex(ExtrudedPositionF(Mesh.GetVertex(v), Mesh.GetVertexNormal(v), v));
      var faces = Triangles.Select(t => Mesh.GetTriangle(t)).ToArray();
      foreach (var t in Triangles) Mesh.RemoveTriangle(t, false);
      Triangles = faces.Select(f => Mesh.AppendTriangle(map[f.a], map[f.b], map[f.c])).ToArray();
      foreach (var e in border) {
        Mesh.AppendTriangle(e.a, e.b, map[e.b]);
        Mesh.AppendTriangle(e.a, map[e.b], map[e.a]);
      }
      return true;
    }
  }

  /// <summary>
  /// Moves the mesh to ExtrudedPositionF, leaves a reversed copy where it was and joins their
  /// boundary loops by strips, so an open surface pushed along its normals becomes an outward-facing solid.
  /// </summary>
  public class MeshExtrudeMesh {
    public DMesh3 Mesh;
    public Func<Vector3d, Vector3d, int, Vector3d> ExtrudedPositionF = (v, n, i) => v + n;

    public MeshExtrudeMesh(DMesh3 mesh) { Mesh = mesh; }

    public bool Extrude(int group = -1) {
      var loops = new MeshBoundaryLoops(Mesh).Loops;
      var verts = Mesh.VertexIndices().ToArray();
      var tris = Mesh.TriangleIndices().ToArray();
      var positions = verts.Select(v => ExtrudedPositionF(Mesh.GetVertex(v), Mesh.GetVertexNormal(v), v)).ToArray();
      var copy = new Dictionary<int, int>();
      for (int i = 0; i < verts.Length; i++) {
        copy[verts[i]] = Mesh.AppendVertex(Mesh.GetVertex(verts[i]));
        Mesh.SetVertex(verts[i], positions[i]);
      }
      foreach (var t in tris) {
        var tv = Mesh.GetTriangle(t);
        Mesh.AppendTriangle(copy[tv.a], copy[tv.c], copy[tv.b]);
      }
      foreach (var loop in loops) EdgeLoop.Stitch(Mesh, loop.Vertices, loop.Vertices.Select(v => copy[v]).ToArray());
      return true;
    }
  }

  /// <summary>Closes a boundary loop with a fan around its centroid (one triangle for three vertices).</summary>
  public class SimpleHoleFiller {
    public DMesh3 Mesh;
    public EdgeLoop Loop;
    public int NewVertex = -1;
    public int[] NewTriangles = new int[0];

    public SimpleHoleFiller(DMesh3 mesh, EdgeLoop loop) { Mesh = mesh; Loop = loop; }

    public bool Fill(int group = -1) {
      var v = Loop.Vertices;
      if (v.Length < 3) return false;
      if (v.Length == 3) {
        NewTriangles = new[] { Mesh.AppendTriangle(v[2], v[1], v[0]) };
      } else {
        var c = Vector3d.Zero;
        foreach (var i in v) c += Mesh.GetVertex(i);
        NewVertex = Mesh.AppendVertex(c / v.Length);
        NewTriangles = v.Select((x, i) => Mesh.AppendTriangle(v[(i + 1) % v.Length], x, NewVertex)).ToArray();
      }
      return NewTriangles.All(t => t >= 0);
    }
  }

  /// <summary>Removes the part of the mesh on the side the normal points to, splitting the triangles the plane crosses.</summary>
  public class MeshPlaneCut {
    public DMesh3 Mesh;
    public Vector3d PlaneOrigin, PlaneNormal;

    public MeshPlaneCut(DMesh3 mesh, Vector3d origin, Vector3d normal) { Mesh = mesh; PlaneOrigin = origin; PlaneNormal = normal.Normalized; }

    public bool Cut() {
      var side = new Dictionary<int, double>();
      foreach (var v in Mesh.VertexIndices()) side[v] = (Mesh.GetVertex(v) - PlaneOrigin).Dot(PlaneNormal);
      var maxEdge = Mesh.MaxEdgeID;
      for (int e = 0; e < maxEdge; e++) {
        if (!Mesh.IsEdge(e)) continue;
        var ev = Mesh.GetEdgeV(e);
        double da = side[ev.a], db = side[ev.b];
        if ((da < 0 && db > 0) || (da > 0 && db < 0))
          side[Mesh.SplitEdge(e, out _, da / (da - db))] = 0;
      }
      foreach (var t in Mesh.TriangleIndices().ToArray()) {
        var tv = Mesh.GetTriangle(t);
        if (side[tv.a] > 0 || side[tv.b] > 0 || side[tv.c] > 0) Mesh.RemoveTriangle(t);
      }
      return true;
    }
  }

  /// <summary>Uniform Laplacian smoothing: each round moves a vertex by Alpha towards the mean of its neighbours.</summary>
  public class MeshIterativeSmooth {
    public enum SmoothTypes { Uniform }

    public DMesh3 Mesh;
    public int[] Vertices;
    public int Rounds = 10;
    public double Alpha = 0.25;
    public SmoothTypes SmoothType = SmoothTypes.Uniform;

    public MeshIterativeSmooth(DMesh3 mesh, int[] vertices) { Mesh = mesh; Vertices = vertices; }

    public bool Smooth() {
      var next = new Vector3d[Vertices.Length];
      for (int r = 0; r < Rounds; r++) {
        for (int i = 0; i < Vertices.Length; i++) {
          var p = Mesh.GetVertex(Vertices[i]);
          var sum = Vector3d.Zero;
          var n = 0;
          foreach (var u in Mesh.VtxVerticesItr(Vertices[i])) { sum += Mesh.GetVertex(u); n++; }
          next[i] = n == 0 ? p : p * (1 - Alpha) + sum / n * Alpha;
        }
        for (int i = 0; i < Vertices.Length; i++) Mesh.SetVertex(Vertices[i], next[i]);
      }
      return true;
    }
  }
}

namespace gs {
  using g3;

  /// <summary>Fills the loop like SimpleHoleFiller (a fan); the tolerance is kept for the callers.</summary>
  public class MinimalHoleFill {
    public DMesh3 Mesh;
    public EdgeLoop FillLoop;
    public double DevelopabilityTolerance = 0.0001;
    public int[] FillTriangles = new int[0];

    public MinimalHoleFill(DMesh3 mesh, EdgeLoop fillLoop) { Mesh = mesh; FillLoop = fillLoop; }

    public bool Apply() {
      var filler = new SimpleHoleFiller(Mesh, FillLoop);
      var ok = filler.Fill();
      FillTriangles = filler.NewTriangles.Where(t => t >= 0).ToArray();
      return ok;
    }
  }
}
