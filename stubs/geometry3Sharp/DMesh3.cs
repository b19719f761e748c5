/*
 * Stand-in for geometry3Sharp (namespace g3), written from its callers in this repo: the dynamic
 * triangle mesh DMesh3 with vertices, triangles and edges (each edge knows its two triangles),
 * removal, edge split and orientation reversal; MeshTransforms, MeshEditor and SimpleMesh. All of
 * it does real work. Vertex normals are computed from the triangles when asked for, not stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace g3 {
  public class DMesh3 {
    public const int InvalidID = -1, NonManifoldID = -2;

    readonly List<Vector3d> vertices = new List<Vector3d>();
    readonly List<List<int>> vertexEdges = new List<List<int>>(); // null: removed vertex
    readonly List<Index3i> triangles = new List<Index3i>();        // a == -1: removed triangle
    readonly List<Index3i> triangleEdges = new List<Index3i>();
    readonly List<Index2i> edges = new List<Index2i>();            // a == -1: removed edge; a < b
    readonly List<Index2i> edgeTriangles = new List<Index2i>();    // second is -1 on a boundary

    /// <summary>The flags are accepted for the callers; normals are computed on demand.</summary>
    public DMesh3(bool bWantNormals = true, bool bWantColors = false, bool bWantUVs = false, bool bWantTriGroups = false) { }

    public int VertexCount { get; private set; }
    public int TriangleCount { get; private set; }
    public int EdgeCount { get; private set; }
    public int MaxEdgeID => edges.Count;

    public bool IsVertex(int v) => v >= 0 && v < vertices.Count && vertexEdges[v] != null;
    public bool IsTriangle(int t) => t >= 0 && t < triangles.Count && triangles[t].a >= 0;
    public bool IsEdge(int e) => e >= 0 && e < edges.Count && edges[e].a >= 0;
    public bool IsBoundaryEdge(int e) => edgeTriangles[e].b < 0;

    public Vector3d GetVertex(int v) => vertices[v];
    public void SetVertex(int v, Vector3d p) => vertices[v] = p;
    public Index3i GetTriangle(int t) => triangles[t];
    public Index2i GetEdgeV(int e) => edges[e];
    public Index2i GetEdgeT(int e) => edgeTriangles[e];

    public IEnumerable<int> VertexIndices() { for (int i = 0; i < vertices.Count; i++) if (IsVertex(i)) yield return i; }
    public IEnumerable<int> TriangleIndices() { for (int i = 0; i < triangles.Count; i++) if (IsTriangle(i)) yield return i; }
    public IEnumerable<int> EdgeIndices() { for (int i = 0; i < edges.Count; i++) if (IsEdge(i)) yield return i; }

    public IEnumerable<int> VtxVerticesItr(int v) => vertexEdges[v].Select(e => edges[e].a == v ? edges[e].b : edges[e].a);

    public IEnumerable<int> VtxTrianglesItr(int v) {
      var seen = new HashSet<int>();
      foreach (var e in vertexEdges[v]) {
        var t = edgeTriangles[e];
        if (t.a >= 0 && seen.Add(t.a)) yield return t.a;
        if (t.b >= 0 && seen.Add(t.b)) yield return t.b;
      }
    }

    /// <summary>The triangles sharing an edge with t.</summary>
    public IEnumerable<int> TriTrianglesItr(int t) {
      var te = triangleEdges[t];
      for (int j = 0; j < 3; j++) {
        var et = edgeTriangles[te[j]];
        var o = et.a == t ? et.b : et.a;
        if (o >= 0) yield return o;
      }
    }

    public int FindEdge(int a, int b) {
      if (!IsVertex(a)) return InvalidID;
      foreach (var e in vertexEdges[a])
        if (edges[e].a == b || edges[e].b == b) return e;
      return InvalidID;
    }

    /// <summary>The boundary edge's vertices in the order its triangle runs them.</summary>
    public Index2i GetOrientedBoundaryEdgeV(int e) {
      var tv = triangles[edgeTriangles[e].a];
      var ev = edges[e];
      for (int j = 0; j < 3; j++) {
        int a = tv[j], b = tv[(j + 1) % 3];
        if ((a == ev.a && b == ev.b) || (a == ev.b && b == ev.a)) return new Index2i(a, b);
      }
      return ev;
    }

    public Vector3d GetTriNormal(int t) {
      var tv = triangles[t];
      return new Triangle3d(vertices[tv.a], vertices[tv.b], vertices[tv.c]).Normal;
    }

    public Vector3d GetTriCentroid(int t) {
      var tv = triangles[t];
      return (vertices[tv.a] + vertices[tv.b] + vertices[tv.c]) / 3;
    }

    /// <summary>Area-weighted mean of the normals of the vertex's triangles.</summary>
    public Vector3d GetVertexNormal(int v) {
      var n = Vector3d.Zero;
      foreach (var t in VtxTrianglesItr(v)) {
        var tv = triangles[t];
        n += Vector3d.Cross(vertices[tv.b] - vertices[tv.a], vertices[tv.c] - vertices[tv.a]);
      }
      return n.Normalized;
    }

    public AxisAlignedBox3d CachedBounds {
      get {
        var box = AxisAlignedBox3d.Empty;
        foreach (var v in VertexIndices()) box.Contain(vertices[v]);
        return box;
      }
    }

    public int AppendVertex(Vector3d p) {
      vertices.Add(p);
      vertexEdges.Add(new List<int>());
      VertexCount++;
      return vertices.Count - 1;
    }

    public int AppendTriangle(Index3i t) => AppendTriangle(t.a, t.b, t.c);

    /// <summary>Returns the new id, InvalidID for bad vertices, NonManifoldID when an edge already has two triangles.</summary>
    public int AppendTriangle(int a, int b, int c) {
      if (!IsVertex(a) || !IsVertex(b) || !IsVertex(c) || a == b || b == c || a == c) return InvalidID;
      foreach (var (p, q) in new[] { (a, b), (b, c), (c, a) }) {
        var e = FindEdge(p, q);
        if (e >= 0 && edgeTriangles[e].b >= 0) return NonManifoldID;
      }
      triangles.Add(new Index3i(a, b, c));
      triangleEdges.Add(default);
      TriangleCount++;
      Attach(triangles.Count - 1);
      return triangles.Count - 1;
    }

    public bool RemoveTriangle(int t, bool bRemoveIsolatedVertices = true, bool bPreserveManifold = false) {
      if (!IsTriangle(t)) return false;
      var tv = triangles[t];
      var te = triangleEdges[t];
      Detach(t);
      for (int j = 0; j < 3; j++) {
        var e = te[j];
        if (edges[e].a < 0 || edgeTriangles[e].a >= 0) continue;
        vertexEdges[edges[e].a].Remove(e);
        vertexEdges[edges[e].b].Remove(e);
        edges[e] = new Index2i(-1, -1);
        EdgeCount--;
      }
      if (bRemoveIsolatedVertices)
        for (int j = 0; j < 3; j++)
          if (vertexEdges[tv[j]] != null && vertexEdges[tv[j]].Count == 0) {
            vertexEdges[tv[j]] = null;
            VertexCount--;
          }
      triangles[t] = new Index3i(-1, -1, -1);
      TriangleCount--;
      return true;
    }

    /// <summary>
    /// Splits edge e at the parameter t measured from GetEdgeV(e).a. The edge keeps its id and
    /// becomes (a, new vertex); newEdge is (new vertex, b). Returns the new vertex.
    /// </summary>
    public int SplitEdge(int e, out int newEdge, double t = 0.5) {
      newEdge = InvalidID;
      if (!IsEdge(e)) return InvalidID;
      int a = edges[e].a, b = edges[e].b;
      var m = AppendVertex(vertices[a] + (vertices[b] - vertices[a]) * t);
      var et = edgeTriangles[e];
      var tris = et.b >= 0 ? new[] { et.a, et.b } : new[] { et.a };
      var opposite = new int[tris.Length];
      var forward = new bool[tris.Length];
      for (int i = 0; i < tris.Length; i++) {
        var tv = triangles[tris[i]];
        for (int j = 0; j < 3; j++) {
          int p = tv[j], q = tv[(j + 1) % 3];
          if ((p == a && q == b) || (p == b && q == a)) {
            forward[i] = p == a;
            opposite[i] = tv[(j + 2) % 3];
          }
        }
        Detach(tris[i]);
      }
      vertexEdges[b].Remove(e);
      vertexEdges[m].Add(e);
      edges[e] = new Index2i(Math.Min(a, m), Math.Max(a, m));
      for (int i = 0; i < tris.Length; i++) {
        var c = opposite[i];
        if (forward[i]) {
          triangles[tris[i]] = new Index3i(a, m, c);
          Attach(tris[i]);
          AppendTriangle(m, b, c);
        } else {
          triangles[tris[i]] = new Index3i(m, a, c);
          Attach(tris[i]);
          AppendTriangle(b, m, c);
        }
      }
      newEdge = FindEdge(m, b);
      return m;
    }

    public void ReverseOrientation() {
      for (int t = 0; t < triangles.Count; t++) {
        if (!IsTriangle(t)) continue;
        var tv = triangles[t];
        var te = triangleEdges[t];
        triangles[t] = new Index3i(tv.a, tv.c, tv.b);
        triangleEdges[t] = new Index3i(te.c, te.b, te.a);
      }
    }

    int AddEdge(int a, int b) {
      edges.Add(new Index2i(Math.Min(a, b), Math.Max(a, b)));
      edgeTriangles.Add(new Index2i(-1, -1));
      vertexEdges[a].Add(edges.Count - 1);
      vertexEdges[b].Add(edges.Count - 1);
      EdgeCount++;
      return edges.Count - 1;
    }

    // Links triangle t to its three edges, creating missing ones.
    void Attach(int t) {
      var tv = triangles[t];
      var te = new Index3i();
      for (int j = 0; j < 3; j++) {
        int a = tv[j], b = tv[(j + 1) % 3];
        var e = FindEdge(a, b);
        if (e < 0) e = AddEdge(a, b);
        var p = edgeTriangles[e];
        edgeTriangles[e] = p.a < 0 ? new Index2i(t, -1) : new Index2i(p.a, t);
        te[j] = e;
      }
      triangleEdges[t] = te;
    }

    // Unlinks triangle t from its edges; the edges stay, even when left without triangles.
    void Detach(int t) {
      var te = triangleEdges[t];
      for (int j = 0; j < 3; j++) {
        var p = edgeTriangles[te[j]];
        edgeTriangles[te[j]] = p.a == t ? new Index2i(p.b, -1) : new Index2i(p.a, -1);
      }
    }
  }

  public static class MeshTransforms {
    public static void Translate(DMesh3 mesh, Vector3d v) {
      foreach (var i in mesh.VertexIndices()) mesh.SetVertex(i, mesh.GetVertex(i) + v);
    }

    public static void Translate(DMesh3 mesh, double tx, double ty, double tz) => Translate(mesh, new Vector3d(tx, ty, tz));

    public static void Rotate(DMesh3 mesh, Vector3d origin, Quaterniond rotation) {
      foreach (var i in mesh.VertexIndices()) mesh.SetVertex(i, origin + rotation * (mesh.GetVertex(i) - origin));
    }
  }

  public class MeshEditor {
    public DMesh3 Mesh;

    public MeshEditor(DMesh3 mesh) { Mesh = mesh; }

    public bool RemoveTriangles(IEnumerable<int> triangles, bool bRemoveIsolatedVerts) {
      var ok = true;
      foreach (var t in triangles.ToArray()) ok &= Mesh.RemoveTriangle(t, bRemoveIsolatedVerts);
      return ok;
    }

    /// <summary>Copies the vertices and triangles of append into Mesh.</summary>
    public bool AppendMesh(DMesh3 append) {
      var map = new Dictionary<int, int>();
      foreach (var v in append.VertexIndices()) map[v] = Mesh.AppendVertex(append.GetVertex(v));
      var ok = true;
      foreach (var t in append.TriangleIndices()) {
        var tv = append.GetTriangle(t);
        ok &= Mesh.AppendTriangle(map[tv.a], map[tv.b], map[tv.c]) >= 0;
      }
      return ok;
    }
  }

  /// <summary>Flat arrays: x, y, z per vertex (float, as the callers read them) and three indices per triangle.</summary>
  public class SimpleMesh {
    public DVector<float> Vertices = new DVector<float>();
    public DVector<float> Normals = new DVector<float>();
    public DVector<int> Triangles = new DVector<int>();
    public bool HasVertexNormals => Normals.Count > 0;
  }
}
