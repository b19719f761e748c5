/*
 * Stand-in for HelixToolkit's MeshBuilder, LineBuilder and MeshGeometryHelper, written from their
 * callers in this repo. Real work: every primitive the callers add (box, cube, quad, sphere,
 * cylinder, arrow, tube) is built as triangles wound counter-clockwise seen from outside, with
 * outward normals; Append, Scale, SubdivideLinear, vertex normals and sharp edges are computed.
 * Texture coordinates and tangents are not kept (no caller reads them).
 */
using System;
using System.Collections.Generic;
using SharpDX;

namespace HelixToolkit.SharpDX.Core {
  [Flags]
  public enum BoxFaces { Top = 1, Bottom = 2, Left = 4, Right = 8, Front = 16, Back = 32, All = 63 }

  public class MeshBuilder {
    /// <summary>
    /// generateTextureCoordinates and tangentSpace are ignored, so this builder never holds texture
    /// coordinates or tangents. HelixToolkit's MeshBuilder keeps a TextureCoordinates collection
    /// when generateTextureCoordinates is set.
    /// </summary>
    public MeshBuilder(bool generateNormals = true, bool generateTextureCoordinates = true, bool tangentSpace = false) {
      if (generateNormals) Normals = new Vector3Collection();
    }

    public Vector3Collection Positions { get; } = new Vector3Collection();
    public Vector3Collection Normals { get; }
    public IntCollection TriangleIndices { get; } = new IntCollection();

    private int AddVertex(Vector3 p, Vector3 n) {
      Positions.Add(p);
      Normals?.Add(n);
      return Positions.Count - 1;
    }

    private void AddTriangleIndices(int a, int b, int c) {
      TriangleIndices.Add(a);
      TriangleIndices.Add(b);
      TriangleIndices.Add(c);
    }

    public void AddQuad(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3) {
      var n = Vector3.Normalize(Vector3.Cross(p1 - p0, p2 - p0));
      var i = AddVertex(p0, n);
      AddVertex(p1, n);
      AddVertex(p2, n);
      AddVertex(p3, n);
      AddTriangleIndices(i, i + 1, i + 2);
      AddTriangleIndices(i + 2, i + 3, i);
    }

    /// <summary>One quad per face, 4 own vertices each, facing outward.</summary>
    public void AddBox(Vector3 center, double xlength, double ylength, double zlength, BoxFaces faces = BoxFaces.All) {
      float x = (float)xlength, y = (float)ylength, z = (float)zlength;
      if (faces.HasFlag(BoxFaces.Front)) AddBoxFace(center, Vector3.UnitZ, Vector3.UnitY, z, x, y);
      if (faces.HasFlag(BoxFaces.Back)) AddBoxFace(center, -Vector3.UnitZ, Vector3.UnitY, z, x, y);
      if (faces.HasFlag(BoxFaces.Left)) AddBoxFace(center, -Vector3.UnitX, Vector3.UnitY, x, z, y);
      if (faces.HasFlag(BoxFaces.Right)) AddBoxFace(center, Vector3.UnitX, Vector3.UnitY, x, z, y);
      if (faces.HasFlag(BoxFaces.Top)) AddBoxFace(center, Vector3.UnitY, -Vector3.UnitZ, y, x, z);
      if (faces.HasFlag(BoxFaces.Bottom)) AddBoxFace(center, -Vector3.UnitY, Vector3.UnitZ, y, x, z);
    }

    private void AddBoxFace(Vector3 center, Vector3 normal, Vector3 up, float depth, float width, float height) {
      var right = Vector3.Cross(up, normal) * (width / 2);
      up *= height / 2;
      var c = center + normal * (depth / 2);
      AddQuad(c - right - up, c + right - up, c + right + up, c - right + up);
    }

    /// <summary>The unit cube from (0,0,0) to (1,1,1): 24 positions.</summary>
    public void AddCube(BoxFaces faces = BoxFaces.All) => AddBox(new Vector3(0.5f), 1, 1, 1, faces);

    public void AddSphere(Vector3 center, double radius = 1, int thetaDiv = 32, int phiDiv = 32) {
      var start = Positions.Count;
      for (var i = 0; i <= phiDiv; i++) {
        var phi = MathF.PI * i / phiDiv;
        for (var j = 0; j <= thetaDiv; j++) {
          var theta = 2 * MathF.PI * j / thetaDiv;
          var d = new Vector3(MathF.Sin(phi) * MathF.Cos(theta), MathF.Cos(phi), MathF.Sin(phi) * MathF.Sin(theta));
          AddVertex(center + d * (float)radius, d);
        }
      }
      for (var i = 0; i < phiDiv; i++) {
        for (var j = 0; j < thetaDiv; j++) {
          var a = start + i * (thetaDiv + 1) + j;
          var b = a + thetaDiv + 1;
          if (i > 0) AddTriangleIndices(a, a + 1, b + 1);
          if (i < phiDiv - 1) AddTriangleIndices(a, b + 1, b);
        }
      }
    }

    public void AddCylinder(Vector3 p1, Vector3 p2, double radius = 1, int thetaDiv = 32, bool cap1 = true, bool cap2 = true) {
      var l = (p2 - p1).Length();
      var r = (float)radius;
      var profile = new List<Vector2>();
      if (cap1) profile.Add(new Vector2(0, 0));
      profile.Add(new Vector2(0, r));
      profile.Add(new Vector2(l, r));
      if (cap2) profile.Add(new Vector2(l, 0));
      AddRevolved(p1, p2 - p1, profile, thetaDiv);
    }

    /// <summary>Shaft of the given diameter; a cone head of length headLength * diameter and twice that diameter.</summary>
    public void AddArrow(Vector3 point1, Vector3 point2, double diameter, double headLength = 3, int thetaDiv = 18) {
      var l = (point2 - point1).Length();
      var d = (float)diameter;
      var hl = Math.Min(l, (float)(headLength * diameter));
      AddRevolved(point1, point2 - point1, new List<Vector2> {
        new Vector2(0, 0), new Vector2(0, d / 2), new Vector2(l - hl, d / 2), new Vector2(l - hl, d), new Vector2(l, 0)
      }, thetaDiv);
    }

    /// <summary>Surface of revolution; profile X runs along the axis from origin, Y is the radius.</summary>
    private void AddRevolved(Vector3 origin, Vector3 axis, IList<Vector2> profile, int thetaDiv) {
      axis.Normalize();
      var u = Vector3.Normalize(Vector3.Cross(axis, Math.Abs(axis.X) < 0.9f ? Vector3.UnitX : Vector3.UnitY));
      var v = Vector3.Cross(axis, u);
      for (var k = 0; k + 1 < profile.Count; k++) {
        Vector2 a = profile[k], b = profile[k + 1];
        var t = b - a;
        if (t.LengthSquared() == 0) continue;
        var nAxial = -t.Y / t.Length();
        var nRadial = t.X / t.Length();
        var start = Positions.Count;
        for (var j = 0; j < thetaDiv; j++) {
          var angle = 2 * MathF.PI * j / thetaDiv;
          var radial = u * MathF.Cos(angle) + v * MathF.Sin(angle);
          var n = Vector3.Normalize(axis * nAxial + radial * nRadial);
          AddVertex(origin + axis * a.X + radial * a.Y, n);
          AddVertex(origin + axis * b.X + radial * b.Y, n);
        }
        for (var j = 0; j < thetaDiv; j++) {
          int i0 = start + 2 * j, i1 = start + 2 * ((j + 1) % thetaDiv);
          if (a.Y != 0) AddTriangleIndices(i0, i1, i1 + 1);
          if (b.Y != 0) AddTriangleIndices(i0, i1 + 1, i0 + 1);
        }
      }
    }

    /// <summary>A tube of circular section along path; frames follow the path by parallel transport.</summary>
    public void AddTube(IList<Vector3> path, double diameter, int thetaDiv, bool isTubeClosed, bool frontCap = false, bool backCap = false) {
      var n = path.Count;
      if (n < 2) return;
      var r = (float)diameter / 2;
      var rings = new int[n];
      var tangents = new Vector3[n];
      var u = Vector3.Zero;
      for (var i = 0; i < n; i++) {
        var prev = i > 0 ? path[i - 1] : isTubeClosed ? path[n - 1] : path[i];
        var next = i < n - 1 ? path[i + 1] : isTubeClosed ? path[0] : path[i];
        var t = Vector3.Normalize(next - prev);
        tangents[i] = t;
        u = i == 0 ? Vector3.Cross(t, Math.Abs(t.X) < 0.9f ? Vector3.UnitX : Vector3.UnitY) : u - t * Vector3.Dot(u, t);
        u.Normalize();
        var v = Vector3.Cross(t, u);
        rings[i] = Positions.Count;
        for (var j = 0; j < thetaDiv; j++) {
          var angle = 2 * MathF.PI * j / thetaDiv;
          var radial = u * MathF.Cos(angle) + v * MathF.Sin(angle);
          AddVertex(path[i] + radial * r, radial);
        }
      }
      for (var i = 0; i < (isTubeClosed ? n : n - 1); i++) {
        int r0 = rings[i], r1 = rings[(i + 1) % n];
        for (var j = 0; j < thetaDiv; j++) {
          var k = (j + 1) % thetaDiv;
          AddTriangleIndices(r0 + j, r0 + k, r1 + k);
          AddTriangleIndices(r0 + j, r1 + k, r1 + j);
        }
      }
      if (isTubeClosed) return;
      if (frontCap) AddCap(path[0], -tangents[0], rings[0], thetaDiv, true);
      if (backCap) AddCap(path[n - 1], tangents[n - 1], rings[n - 1], thetaDiv, false);
    }

    private void AddCap(Vector3 center, Vector3 normal, int ring, int thetaDiv, bool reversed) {
      var c = AddVertex(center, normal);
      var start = Positions.Count;
      for (var j = 0; j < thetaDiv; j++) AddVertex(Positions[ring + j], normal);
      for (var j = 0; j < thetaDiv; j++) {
        int a = start + j, b = start + (j + 1) % thetaDiv;
        if (reversed) AddTriangleIndices(c, b, a);
        else AddTriangleIndices(c, a, b);
      }
    }

    /// <summary>Unit circle points; closed repeats the first point at the end.</summary>
    public static IList<Vector2> GetCircle(int thetaDiv, bool closed = false) {
      var result = new List<Vector2>();
      for (var i = 0; i < thetaDiv; i++) {
        var angle = 2 * MathF.PI * i / thetaDiv;
        result.Add(new Vector2(MathF.Cos(angle), MathF.Sin(angle)));
      }
      if (closed) result.Add(result[0]);
      return result;
    }

    public void Append(MeshBuilder mesh) => Append(mesh.Positions, mesh.TriangleIndices, mesh.Normals);

    /// <summary>Normals are computed from the appended triangles when this builder keeps normals and none are given.</summary>
    public void Append(IList<Vector3> positions, IList<int> triangleIndices, IList<Vector3> normals = null, IList<Vector2> textureCoordinates = null) {
      // The textureCoordinates argument is dropped here. HelixToolkit appends them to the
      // builder's texture coordinates when it keeps them.
      var offset = Positions.Count;
      Positions.AddRange(positions);
      Normals?.AddRange(normals ?? MeshGeometryHelper.CalculateNormals(positions, triangleIndices));
      foreach (var i in triangleIndices) TriangleIndices.Add(i + offset);
    }

    public void Scale(double scaleX, double scaleY, double scaleZ) {
      var s = new Vector3((float)scaleX, (float)scaleY, (float)scaleZ);
      for (var i = 0; i < Positions.Count; i++) Positions[i] *= s;
      if (Normals == null) return;
      for (var i = 0; i < Normals.Count; i++) Normals[i] = Vector3.Normalize(Normals[i] / s);
    }

    /// <summary>Each triangle becomes four through its edge midpoints (shared per edge), or three through its centroid.</summary>
    public void SubdivideLinear(bool barycentric = false) {
      var old = TriangleIndices.ToArray();
      TriangleIndices.Clear();
      var midpoints = new Dictionary<(int, int), int>();
      for (var t = 0; t + 2 < old.Length; t += 3) {
        int a = old[t], b = old[t + 1], c = old[t + 2];
        if (barycentric) {
          var m = AddVertex((Positions[a] + Positions[b] + Positions[c]) / 3, Normals == null ? default : Vector3.Normalize(Normals[a] + Normals[b] + Normals[c]));
          AddTriangleIndices(a, b, m);
          AddTriangleIndices(b, c, m);
          AddTriangleIndices(c, a, m);
        } else {
          int ab = Midpoint(a, b), bc = Midpoint(b, c), ca = Midpoint(c, a);
          AddTriangleIndices(a, ab, ca);
          AddTriangleIndices(ab, b, bc);
          AddTriangleIndices(ca, bc, c);
          AddTriangleIndices(ab, bc, ca);
        }
      }

      int Midpoint(int i, int j) {
        var key = (Math.Min(i, j), Math.Max(i, j));
        if (!midpoints.TryGetValue(key, out var m))
          midpoints[key] = m = AddVertex((Positions[i] + Positions[j]) * 0.5f, Normals == null ? default : Vector3.Normalize(Normals[i] + Normals[j]));
        return m;
      }
    }

    public MeshGeometry3D ToMesh() => new MeshGeometry3D {
      Positions = new Vector3Collection(Positions), Indices = new IntCollection(TriangleIndices),
      Normals = Normals != null ? new Vector3Collection(Normals) : null
    };

    public MeshGeometry3D ToMeshGeometry3D() => ToMesh();
  }

  public class LineBuilder {
    private readonly Vector3Collection positions = new Vector3Collection();
    private readonly IntCollection indices = new IntCollection();

    public void AddLine(Vector3 p0, Vector3 p1) {
      indices.Add(positions.Count);
      positions.Add(p0);
      indices.Add(positions.Count);
      positions.Add(p1);
    }

    /// <summary>unique merges equal end points into one position.</summary>
    public LineGeometry3D ToLineGeometry3D(bool unique = false) {
      if (!unique) return new LineGeometry3D { Positions = new Vector3Collection(positions), Indices = new IntCollection(indices) };
      var map = new Dictionary<Vector3, int>();
      var p = new Vector3Collection();
      var idx = new IntCollection();
      foreach (var i in indices) {
        if (!map.TryGetValue(positions[i], out var k)) {
          map[positions[i]] = k = p.Count;
          p.Add(positions[i]);
        }
        idx.Add(k);
      }
      return new LineGeometry3D { Positions = p, Indices = idx };
    }
  }

  public static class MeshGeometryHelper {
    public static Vector3Collection CalculateNormals(MeshGeometry3D mesh) => CalculateNormals(mesh.Positions, mesh.Indices);

    /// <summary>Per vertex, the normalised sum of the (area-weighted) normals of its triangles.</summary>
    public static Vector3Collection CalculateNormals(IList<Vector3> positions, IList<int> triangleIndices) {
      var normals = new Vector3Collection();
      normals.Resize(positions.Count);
      for (var t = 0; t + 2 < triangleIndices.Count; t += 3) {
        int a = triangleIndices[t], b = triangleIndices[t + 1], c = triangleIndices[t + 2];
        var n = Vector3.Cross(positions[b] - positions[a], positions[c] - positions[a]);
        normals[a] += n;
        normals[b] += n;
        normals[c] += n;
      }
      for (var i = 0; i < normals.Count; i++) if (normals[i] != Vector3.Zero) normals[i] = Vector3.Normalize(normals[i]);
      return normals;
    }

    /// <summary>Index pairs of the edges shared by two triangles whose normals differ by more than minimumAngle (degrees).</summary>
    public static IntCollection FindSharpEdges(MeshGeometry3D mesh, double minimumAngle) {
      var result = new IntCollection();
      var first = new Dictionary<(int, int), Vector3>();
      var idx = mesh.Indices;
      var cos = Math.Cos(minimumAngle * Math.PI / 180);
      for (var t = 0; t + 2 < idx.Count; t += 3) {
        var n = mesh.FaceNormal(t);
        for (var e = 0; e < 3; e++) {
          int i = idx[t + e], j = idx[t + (e + 1) % 3];
          var key = (Math.Min(i, j), Math.Max(i, j));
          if (!first.TryGetValue(key, out var other)) first[key] = n;
          else if (Vector3.Dot(n, other) < cos) {
            result.Add(key.Item1);
            result.Add(key.Item2);
          }
        }
      }
      return result;
    }
  }
}
