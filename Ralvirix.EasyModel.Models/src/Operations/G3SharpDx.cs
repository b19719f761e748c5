/*
 * Converts vectors, bounding boxes and seams from SharpDX types to geometry3Sharp types and back,
 * and turns a simple mesh into a HelixToolkit geometry. Vector conversions copy component-wise,
 * widening float to double in one direction and narrowing double to float in the other; the box
 * and seam conversions are built on the vector conversion.
 */
using System;
using System.Linq;
using System.Numerics;

using g3;
using HelixToolkit.SharpDX.Core;
using Matrix = SharpDX.Matrix;
using Quaternion = SharpDX.Quaternion;
using Vector3 = SharpDX.Vector3;
using BoundingBox = SharpDX.BoundingBox;

using static System.Math;
using static System.MathF;

using prirotra.DotNet;
using prirotra.HelixSharpDx;
using prirotra.Mesh.Sharp;
using prirotra.Mesh.Sharp.Editing;
using static prirotra.HelixSharpDx.SharpDxQuaternionExtensions;
using static prirotra.MeshGeometry3Sharp.DMesh3RemeshExtensions;
using static prirotra.MeshHelixSharpDx.MeshExtensions;
using static prirotra.Mesh.Sharp.MeshExtensions;

using AABB=g3.AxisAlignedBox3d;

using static Ralvirix.EasyModel.Models.Operations.G3SharpDx;

namespace Ralvirix.EasyModel.Models.Operations {
	/// <summary>
	/// extension methods to conert from/to geometry3sharp class instances
	/// </summary>
	public static class G3SharpDx {
		
		public static Vector3d ToGeometry3Sharp(this Vector3 v) => new Vector3d(v.X, v.Y, v.Z);

		/// <summary>
		/// The explicit double-to-float cast drops precision, and magnitudes beyond the float range
		/// become infinity.
		/// </summary>
		public static Vector3 ToSharpDx(this Vector3d v) => new Vector3((float) v.x, (float) v.y, (float) v.z);

		public static AABB ToGeometry3Sharp(this BoundingBox bb) => new AABB(bb.Minimum.ToGeometry3Sharp(), bb.Maximum.ToGeometry3Sharp());
		/// <summary>
		/// Only each seam point's position is kept; the seam's closed flag carries over to the
		/// curve.
		/// </summary>
		public static DCurve3 ToGeometry3Sharp(this SurfaceSeam seam) => new DCurve3(seam.Points.Select(p=>p.Position.ToGeometry3Sharp()), seam.Closed);
		
		public static MeshGeometry3D ToSharpDx(this SimpleMesh  mesh) {

			var ret = new MeshGeometry3D();
			ret.Positions = new Vector3Collection( mesh.Vertices.ToSharpDxVectors());
			ret.Indices = new IntCollection(mesh.Triangles);
			// Normals are copied from the mesh when it has vertex normals; otherwise they are
			// computed from the positions and indices assigned just above, so those must be set
			// before this branch.
			if (mesh.HasVertexNormals) {
				ret.Normals =new Vector3Collection(mesh.Normals.ToSharpDxVectors());
			}else {
				ret.Normals = MeshGeometryHelper.CalculateNormals(ret);
			}

			return ret;

		}
	}
	
}
