/*
 * Checks the mesh wrapper and the geometry3Sharp conversions on a unit cube. The cube is built
 * from flat arrays, read back, transformed, combined, exported as STL, opened by dropping a face
 * and closed again. The last test works on a DMesh3 alone and checks edge splitting and
 * subdivision lengths.
 */
using System;
using System.Linq;
using prirotra.Mesh.Sharp;
using prirotra.Mesh.Sharp.Editing;
using Xunit;

namespace prirotra.Tests
{
	/// <summary>Through the mesh wrappers and the native kernel (the stand-in of stubs/at2meshdll).</summary>
	public class MeshTests
	{
		// unit cube: 8 corners, 12 triangles
		public static readonly double[] CUBE_POSITIONS = { 0, 0, 0, 1, 0, 0, 1, 1, 0, 0, 1, 0, 0, 0, 1, 1, 0, 1, 1, 1, 1, 0, 1, 1 };
		/// <summary>
		/// Each face is two triangles, in the order z=0, z=1, y=0, x=1, y=1, x=0, so the last six
		/// indices are the x=0 face that the open-box tests drop.
		/// </summary>
		public static readonly int[] CUBE_INDICES = { 0, 2, 1, 0, 3, 2, 4, 5, 6, 4, 6, 7, 0, 1, 5, 0, 5, 4, 1, 2, 6, 1, 6, 5, 2, 3, 7, 2, 7, 6, 3, 0, 4, 3, 4, 7 };

		[Fact]
		public void CubeFromArraysReadsBackItsPositionsAndIndices()
		{
			using var cube = Mesh.Sharp.Mesh.CreateTriangleMesh(CUBE_POSITIONS, CUBE_INDICES);
			Assert.Equal(CUBE_POSITIONS, cube.GetPositionsCopy());
			Assert.Equal(CUBE_INDICES, cube.GetIndicesCopy());
			// itemCount counts points, not doubles: 24 values / 3 = 8.
			Assert.Equal(8, cube.GetPositionsUnsafe().itemCount);
			Assert.True(cube.TriangleMeshIsManifold());
		}

		[Fact]
		public void TransformMovesTheBoundingBoxAndTransformedLeavesTheOriginal()
		{
			using var cube = Mesh.Sharp.Mesh.CreateTriangleMesh(CUBE_POSITIONS, CUBE_INDICES);
			// A scale of 1 is the identity, so the product is a pure shift by (2, 3, 4).
			var translation = System.Numerics.Matrix4x4.CreateTranslation(2, 3, 4) * System.Numerics.Matrix4x4.CreateScale(1);
			double[] matrix = prirotra.DotNet.NumericsExtensions.Flatten(translation).Select(t => (double)t).ToArray();
			using var moved = cube.Transformed(matrix);
			// The box reads as minimum x, y, z, then maximum, so the shifted unit cube spans 2..3,
			// 3..4 and 4..5.
			Assert.Equal(new double[] { 2, 3, 4, 3, 4, 5 }, moved.ReadBoundingBox());
			Assert.Equal(new double[] { 0, 0, 0, 1, 1, 1 }, cube.ReadBoundingBox());
			cube.Transform(matrix);
			Assert.Equal(new SharpDX.Vector3(3, 4, 5), cube.GetBoundingBox().Maximum);
		}

		[Fact]
		public void CombiningTwoMeshesAddsTheirTriangles()
		{
			using var a = Mesh.Sharp.Mesh.CreateTriangleMesh(CUBE_POSITIONS, CUBE_INDICES);
			using var b = Mesh.Sharp.Mesh.CreateTriangleMesh(CUBE_POSITIONS, CUBE_INDICES);
			using var both = new[] { a, b }.CombineTriangleMeshes();
			// Positions are not merged: the result has 8 + 8 points and 12 + 12 triangles of three
			// indices each, which is 72 indices.
			Assert.Equal(24 * 3, both.GetIndicesCopy().Length);
			Assert.Equal(16, both.GetPositionsUnsafe().itemCount);
		}

		[Fact]
		public void ExportStlWritesBinaryStlWithAllTriangles()
		{
			using var cube = Mesh.Sharp.Mesh.CreateTriangleMesh(CUBE_POSITIONS, CUBE_INDICES);
			byte[] stl = cube.ExportStl(applyStlTransformation: false);
			// Binary STL is an 80-byte header, a 4-byte triangle count at offset 80, then 50 bytes
			// per triangle (12 normal, 36 vertices, 2 attribute), so 84 + 600 bytes; the first
			// triangle's second vertex starts at 84 + 12 + 12.
			Assert.Equal(84 + 50 * 12, stl.Length);
			Assert.Equal(12u, BitConverter.ToUInt32(stl, 80));
			// first triangle 0, 2, 1: its second vertex is (1, 1, 0)
			Assert.Equal(new[] { 1f, 1f, 0f }, Enumerable.Range(0, 3).Select(i => BitConverter.ToSingle(stl, 84 + 12 + 12 + 4 * i)));
		}

		[Fact]
		public void NativeArgumentErrorSurfacesAsArgumentException()
		{
			using var cube = Mesh.Sharp.Mesh.CreateTriangleMesh(CUBE_POSITIONS, CUBE_INDICES);
			// The cube has vertices 0 to 7, so index 99 is out of range.
			Assert.Throws<At2MeshArgumentException>(() => cube.DeleteVertices(new[] { 99 }));
		}

		[Fact]
		public void DetectHolesFindsTheOpenSideOfABox()
		{
			// Take(30) keeps 10 triangles and leaves out the x=0 face, whose corners are 0, 3, 4
			// and 7.
			using var open = Mesh.Sharp.Mesh.CreateTriangleMesh(CUBE_POSITIONS, CUBE_INDICES.Take(30).ToArray());
			var holes = open.TriangleMeshDetectHoles();
			Assert.Single(holes);
			Assert.Equal(new[] { 3, 4, 7, 0 }.OrderBy(t => t), holes[0].Indices.OrderBy(t => t));
		}
	}
}

namespace prirotra.Tests
{
	using g3;
	using prirotra.MeshGeometry3Sharp;

	/// <summary>The geometry3Sharp side of the mesh layer (the library is the stand-in of stubs/geometry3Sharp).</summary>
	public class MeshGeometry3SharpTests
	{
		[Fact]
		public void MeshHandleToDMesh3AndBackKeepsVerticesAndTriangles()
		{
			using var cube = Mesh.Sharp.Mesh.CreateTriangleMesh(MeshTests.CUBE_POSITIONS, MeshTests.CUBE_INDICES);
			DMesh3 g3Cube = cube.ToG3();
			Assert.Equal(8, g3Cube.VertexCount);
			Assert.Equal(12, g3Cube.TriangleCount);
			using var back = g3Cube.ToPrirotra();
			Assert.Equal(MeshTests.CUBE_POSITIONS, back.GetPositionsCopy());
			Assert.Equal(MeshTests.CUBE_INDICES, back.GetIndicesCopy());
		}

		// as Ralvirix.Models' CLOSED, which the jobs pass
		private static readonly ManifoldDefinition CLOSED = new() { IsWithBoundary = false, BoundaryMaxDimThreshold = double.PositiveInfinity };

		[Fact]
		public void CleanManifoldClosesAnOpenBox()
		{
			using var open = Mesh.Sharp.Mesh.CreateTriangleMesh(MeshTests.CUBE_POSITIONS, MeshTests.CUBE_INDICES.Take(30).ToArray());
			// CLOSED allows no boundary, so the box with an open face fails the check.
			Assert.False(open.IsCleanManifold(CLOSED));
			using var closed = open.Copy().ToCleanManifold(CLOSED);
			Assert.True(closed.IsCleanManifold(CLOSED));
			Assert.Empty(closed.TriangleMeshDetectHoles());
		}

		[Fact]
		public void SplitEdgeRecursiveCutsAnEdgeIntoEqualPieces()
		{
			var mesh = new DMesh3();
			mesh.AppendVertex(new Vector3d(0, 0, 0));
			mesh.AppendVertex(new Vector3d(8, 0, 0));
			mesh.AppendVertex(new Vector3d(0, 8, 0));
			mesh.AppendTriangle(0, 1, 2);
			// Depth 3 halves the 8-long edge three times: that gives 8 pieces of length 1 and 7
			// new vertices, and each split adds one triangle.
			mesh.SplitEdgeRecursive(mesh.FindEdge(0, 1), 3);
			Assert.Equal(3 + 7, mesh.VertexCount);
			Assert.Equal(1 + 7, mesh.TriangleCount);
			// This also splits the other leg (length 8) and the hypotenuse (about 11.3), as the
			// next line checks for every edge.
			mesh.SubdividePrioritized(2.5);
			Assert.All(mesh.EdgeIndices(), e => Assert.True((mesh.GetVertex(mesh.GetEdgeV(e).a) - mesh.GetVertex(mesh.GetEdgeV(e).b)).Length <= 2.5));
		}
	}
}
