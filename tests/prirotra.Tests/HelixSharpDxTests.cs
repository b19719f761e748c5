/*
 * Tests of prirotra.HelixSharpDx: composing and inverting poses, snapping and resampling a seam on
 * a cube, transforming Helix meshes, and converting between the native mesh handle and the Helix
 * mesh.
 */
using System;
using System.Linq;
using HelixToolkit.SharpDX.Core;
using prirotra.DotNet;
using prirotra.HelixSharpDx;
using prirotra.Mesh.Sharp;
using prirotra.MeshHelixSharpDx;
using SharpDX;
using Xunit;

namespace prirotra.Tests
{
	/// <summary>prirotra.HelixSharpDx: poses, seams, mesh helpers and the native mesh conversions.</summary>
	public class HelixSharpDxTests
	{
		/// <summary>
		/// Compares vectors with a tolerance of 1e-4 in length, to absorb float rounding.
		/// </summary>
		private static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).Length() < 1e-4f, $"{expected} != {actual}");

		/// <summary>
		/// A unit cube from the MeshTests arrays; the caller disposes it.
		/// </summary>
		private static MeshHandle Cube() => Mesh.Sharp.Mesh.CreateTriangleMesh(MeshTests.CUBE_POSITIONS, MeshTests.CUBE_INDICES);

		[Fact]
		public void PosesComposeAndInvert()
		{
			var quarterZ = Quaternion.RotationAxis(Vector3.UnitZ, MathUtil.PiOverTwo);
			var a = new SharpDxPose(new Vector3(1, 0, 0), quarterZ);
			var b = new SharpDxPose(new Vector3(1, 0, 0), Quaternion.RotationAxis(Vector3.UnitX, 0.3f));
			// the offset (1,0,0) turns to (0,1,0) in a and lands at (1,1,0)
			Near(new Vector3(1, 1, 0), (a + b).Position);
			var point = new Vector3(0.5f, -2, 3);
			// a + b moves a point first by b and then by a.
			Near(Vector3.TransformCoordinate(Vector3.TransformCoordinate(point, b.ToMatrix()), a.ToMatrix()), Vector3.TransformCoordinate(point, (a + b).ToMatrix()));
			// a + (b - a) is b, a + a.Inverse is no move
			Near(b.Position, (a + (b - a)).Position);
			Near(Vector3.TransformCoordinate(point, b.ToMatrix()), Vector3.TransformCoordinate(point, (a + (b - a)).ToMatrix()));
			Near(point, Vector3.TransformCoordinate(point, (a + a.Inverse).ToMatrix()));
			// Adding the inverse on either side gives the identity.
			Near(point, Vector3.TransformCoordinate(point, (a.Inverse + a).ToMatrix()));
		}

		[Fact]
		public void SeamSampledOnAMeshSnapsOntoItsSurface()
		{
			using var cube = Cube();
			using var graph = cube.CreateTriangleGraph();
			// a failed graph creation throws rather than handing on a graph that wraps no graph
			var disposed = Cube();
			disposed.Dispose();
			Assert.ThrowsAny<Exception>(() => disposed.CreateTriangleGraph());
			var seam = new SurfaceSeam { Closed = true };
			var changes = 0;
			seam.PropertyChanged += (s, e) => changes += e.Is(nameof(SurfaceSeam.Points)) ? 1 : 0;
			foreach (var p in new[] { new Vector3(0.1f, 0.1f, 1.3f), new Vector3(0.9f, 0.2f, 1.2f), new Vector3(0.8f, 0.9f, 1.4f) })
				seam.Points.Add(new SurfaceSample { Position = p });
			// Each Add to Points raises one change notification.
			Assert.Equal(3, changes);

			var snapped = seam.SampleAndSnap(graph);
			Assert.True(snapped.Closed);
			// The first seam point, (0.1, 0.1, 1.3), snaps to the cube vertex (0, 0, 1).
			Assert.Equal(new Vector3(0, 0, 1), snapped.Points[0].Position);
			Assert.Contains(snapped.Points, t => t.Position == new Vector3(1, 1, 1));
			// closed: the path comes back to its start
			Assert.Equal(snapped.Points[0].Position, snapped.Points.Last().Position);
			// every sample is the mesh vertex it names as its source, with that vertex's normal
			foreach (var sample in snapped.Points)
			{
				// Source is the vertex index; the position array holds three doubles per vertex,
				// so vertex i starts at 3 * i.
				var i = (int)sample.Source;
				Assert.Equal(new Vector3((float)MeshTests.CUBE_POSITIONS[3 * i], (float)MeshTests.CUBE_POSITIONS[3 * i + 1], (float)MeshTests.CUBE_POSITIONS[3 * i + 2]), sample.Position);
				Assert.Equal(1, sample.Normal.Length(), 3);
			}

			// the smooth resampling passes through the points it started from
			var smooth = seam.SampleHermiteCubic(0.25f, stepAbsolute: false);
			// Three points on a closed seam with a relative step of 0.25 give 3 segments of 4
			// samples, that is 12 points.
			Assert.Equal(12, smooth.Points.Count);
			// Sample 4 starts the second segment, so it lies on the original point 1.
			Near(seam.Points[1].Position, smooth.Points[4].Position);
		}

		[Fact]
		public void TransformedMovesACopyAndRotatedBoundsFitTheTurnedMesh()
		{
			var builder = new MeshBuilder();
			builder.AddBox(new Vector3(1, 0.5f, 0.5f), 2, 1, 1);
			var box = builder.ToMesh();
			// SharpDX multiplies row vectors, so this transform rotates first and then translates.
			var transform = Matrix.RotationZ(MathUtil.PiOverTwo) * Matrix.Translation(10, 0, 0);
			var moved = box.Transformed(transform);

			// The source box keeps its bounds, so Transformed returns a moved copy.
			Assert.Equal(new Vector3(0, 0, 0), box.Bound.Minimum);
			Near(new Vector3(9, 0, 0), moved.Bound.Minimum);
			// The box spans x 0 to 2, y 0 to 1 and z 0 to 1; a quarter turn about Z maps (x, y) to
			// (-y, x), giving x -1 to 0 and y 0 to 2, and the translation shifts x to 9 to 10.
			Near(new Vector3(10, 2, 1), moved.Bound.Maximum);
			for (var i = 0; i < box.Positions.Count; i++)
			{
				Near(Vector3.TransformCoordinate(box.Positions[i], transform), moved.Positions[i]);
				// Normals are turned by the rotation but not moved by the translation.
				Near(Vector3.TransformNormal(box.Normals[i], transform), moved.Normals[i]);
			}

			var bounds = box.BoundingBoxAfterRotation(Quaternion.RotationAxis(Vector3.UnitZ, MathUtil.PiOverTwo));
			Near(new Vector3(-1, 0, 0), bounds.Minimum);
			// With rotation only, the same turn gives bounds from (-1, 0, 0) to (0, 2, 1).
			Near(new Vector3(0, 2, 1), bounds.Maximum);
		}

		[Fact]
		public void MeshHandleAndHelixMeshConvertBothWays()
		{
			using var cube = Cube();
			var helix = cube.ToHelixSharpDx();
			Assert.Equal(MeshTests.CUBE_POSITIONS, helix.Positions.SelectMany(t => new double[] { t.X, t.Y, t.Z }));
			Assert.Equal(MeshTests.CUBE_INDICES, helix.Indices);
			// The conversion gives one normal per vertex.
			Assert.Equal(8, helix.Normals.Count);
			Assert.Equal(new BoundingBox(Vector3.Zero, Vector3.One), cube.BoundingBox());

			var matrix = Matrix.RotationY(0.4f) * Matrix.Translation(1, 2, 3);
			using var back = helix.Transformed(matrix).ToPrirotra();
			using var nativeMoved = cube.Transformed(matrix.ToDoubleArray());
			Assert.Equal(MeshTests.CUBE_INDICES, back.GetIndicesCopy());
			var expected = nativeMoved.GetPositionsCopy();
			// Transforming on the Helix side and converting back matches the native transform to 4
			// decimal places, and the indices stay unchanged.
			Assert.All(back.GetPositionsCopy().Zip(expected), t => Assert.Equal(t.Second, t.First, 4));
		}
	}
}
