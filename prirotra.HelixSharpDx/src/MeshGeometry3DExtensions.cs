/*
 * Extension methods that reshape, recolour and query meshes. Transformed and FlippedNormals return
 * a new mesh built by Copy, which gives it its own position, index, normal and colour collections.
 * MoveOrigin and both Paint overloads change the given mesh in place. After positions change, the
 * code calls UpdateVertices and UpdateBounds so the bounds follow the new coordinates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HelixToolkit.SharpDX.Core;
using SharpDX;
using Color4 = SharpDX.Color4;

namespace prirotra.HelixSharpDx
{
	public static class MeshGeometry3DExtensions
	{
		public static MeshGeometry3D Transformed(this MeshGeometry3D mesh, SharpDX.Matrix transform)
		{
			var tOut = mesh.Copy();

			for (var i = 0; i < tOut.Positions.Count; i++)
				tOut.Positions[i] = SharpDX.Vector3.TransformCoordinate(tOut.Positions[i], transform);

			// TransformNormal uses only the upper 3x3 part of the matrix, so translation leaves
			// the normals unchanged.
			if (tOut.Normals != null)
				for (var i = 0; i < tOut.Normals.Count; i++)
					tOut.Normals[i] = SharpDX.Vector3.TransformNormal(tOut.Normals[i], transform);
			tOut.UpdateVertices();
			tOut.UpdateBounds();
			return tOut;
		}

		public static void MoveOrigin(this MeshGeometry3D mesh, SharpDX.Vector3 to)
		{
			// Subtracting the new origin shifts every vertex; for example, to = (1,0,0) turns
			// (3,2,0) into (2,2,0).
			for (var i = 0; i < mesh.Positions.Count; i++)
				mesh.Positions[i] -= to;

			mesh.UpdateVertices();
			mesh.UpdateBounds();
		}

		public static int[] FindAllVerticesInSphere(this MeshGeometry3D mesh, BoundingSphere sphere)
		{
			var tOut = new List<int>(mesh.Positions.Count / 8);
			Vector3 tDiff;

			var tRadius = sphere.Radius;
			var tRadiusSqr = sphere.Radius * sphere.Radius;
			var tCenter = sphere.Center;
			for (var i = 0; i < mesh.Positions.Count; i++)
			{
				var tPos = mesh.Positions[i];
				tDiff.X = tPos.X - tCenter.X;
				if (tDiff.X > tRadius) continue;
				tDiff.Y = tPos.Y - tCenter.Y;
				if (tDiff.Y > tRadius) continue;
				tDiff.Z = tPos.Z - tCenter.Z;
				if (tDiff.Z > tRadius) continue;
				// Comparing squared lengths avoids a square root: radius 2 gives 4, so an offset
				// of (1,1,1), with squared length 3, is kept.
				if (tDiff.LengthSquared() > tRadiusSqr) continue;
				tOut.Add(i);
			}

			return tOut.ToArray();
		}

		public static void Paint(this MeshGeometry3D pMesh, Color4 pColor) => pMesh.Colors = new Color4Collection(Enumerable.Repeat(pColor, pMesh.Positions.Count));

		public static void Paint(this MeshGeometry3D mesh, PointGeometry3D points, Color4 fallback, SharpDX.Matrix? transform = null,
			float radius = float.Epsilon)
		{
			var tColors = new Color4Collection();
			tColors.AddRange(
				mesh.Positions.Select(
					t =>
					{
						var hits = new List<HitTestResult>(4);
						// The vertex is mapped into the point cloud's space only for the lookup; t
						// is a copy, so the mesh positions stay as they are.
						if (transform != null)
						{
							t = SharpDX.Vector3.TransformCoordinate(t, transform.Value);
						}

						points.Octree.FindNearestPointByPointAndSearchRadius(null, ref t, radius, ref hits);
						if (hits.Count > 0)
						{
							// The hit's Tag indexes the point colours. A vertex with no point
							// inside the radius gets the fallback, and the default radius
							// float.Epsilon needs a near-exact match.
							return points.Colors[(int) hits[0].Tag];
						}

						return fallback;
					}));
			mesh.Colors = tColors;
		}

		public static MeshGeometry3D Copy(this MeshGeometry3D pMesh) => new MeshGeometry3D
		                                                                {
			                                                                Positions = pMesh.Positions != null ? new Vector3Collection(pMesh.Positions) : null,
			                                                                Indices = pMesh.Indices != null ? new IntCollection(pMesh.Indices) : null,
			                                                                Normals = pMesh.Normals != null ? new Vector3Collection(pMesh.Normals) : null,
			                                                                Colors = pMesh.Colors != null ? new Color4Collection(pMesh.Colors) : null,
			                                                                BoundingSphere = pMesh.BoundingSphere
		                                                                };

		public static MeshGeometry3D FlippedNormals(this MeshGeometry3D p)
		{
			var tOut = p.Copy();
			// Swapping the second and third index of each triangle reverses its winding, so
			// (0,1,2) becomes (0,2,1); integer division leaves a trailing partial triangle
			// untouched.
			for (var i = 0; i < tOut.Indices.Count / 3; i++)
			{
				var tI = tOut.Indices[3 * i + 1];
				tOut.Indices[3 * i + 1] = tOut.Indices[3 * i + 2];
				tOut.Indices[3 * i + 2] = tI;
			}

			tOut.UpdateTriangles();
			// The normals are recomputed from the reversed winding, so they point the other way.
			tOut.Normals = MeshGeometryHelper.CalculateNormals(tOut);
			return tOut;
		}
	}
}
