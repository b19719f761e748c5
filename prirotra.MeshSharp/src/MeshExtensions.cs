/*
 * Exposes the mesh operations as extension methods on MeshHandle, mostly one-line forwards into
 * the Editing classes, Mesh and Abbreviations. Most members change the mesh behind the handle.
 * Copy, CopyFaces and Transformed instead return new handles, and Transformed works on a copy so
 * the source stays as it was. Positions, indices and normals come in two forms: Unsafe getters
 * return the native array views, and Copy getters turn those into managed arrays.
 */
using System.Numerics;
using prirotra.DotNet;

namespace prirotra.Mesh.Sharp
{
    public static class MeshExtensions
    {
        public static void DeleteDegenerateTriangles(this MeshHandle p)
            => Editing.Merge.DeleteTriangleMeshDegenerateTriangles(p);
        public static void Transform(this MeshHandle p, float[] matrix)
            => Editing.Transform.TransformMesh(p, matrix);
        /// <summary>
        /// Copies first and transforms the copy, so the caller gets a new handle and p is left
        /// untouched.
        /// </summary>
        public static MeshHandle Transformed(this MeshHandle p, float[] matrix)
        {
            var m = p.Copy();
            Editing.Transform.TransformMesh(m, matrix);
            return m;
        }
        public static float[] GetPositionsCopy(this MeshHandle p) => p.GetPositionsUnsafe().ToSafe();
        public static int[] GetIndicesCopy(this MeshHandle p) => p.GetIndicesUnsafe().ToSafe();
        public static float[] GetNormalsCopy(this MeshHandle p) => p.GetNormalsUnsafe().ToSafe();
        /// <summary>
        /// Unsafe getters return the view read from the handle's native Value; use the Copy getters
        /// when a managed array is needed.
        /// </summary>
        public static Array_float GetPositionsUnsafe(this MeshHandle p) => Mesh.ReadTriangleMeshVertexPosition(p.Value);
        public static Array_int GetIndicesUnsafe(this MeshHandle p) => Mesh.ReadTriangleMeshTriangleIndices(p.Value);
        public static Array_float GetNormalsUnsafe(this MeshHandle p) => Mesh.ReadTriangleMeshVertexNormals(p.Value);

        public static MeshHandle Copy(this MeshHandle p) => Editing.Copy.CopyTriangleMesh(p);
        public static MeshHandle CopyFaces(this MeshHandle p, int[] faces) => Editing.Copy.CreateTriangleMeshFromFaceSelection(p, faces);

        /// <summary>
        /// Turns a fraction into an absolute threshold based on the position array's item_count.
        /// With 900 positions and the default 1/3, DeleteArtifacts gets (int)(900 * 0.3333334) =
        /// 300. The cast truncates, so 2 positions give 0. Returns the same handle for chaining.
        /// </summary>
        public static MeshHandle DeleteArtifactsRelative(this MeshHandle mesh, float artifactFactor = 1f / 3)
        {
            var positions = Mesh.ReadTriangleMeshVertexPosition(mesh.Value);
            DeleteArtifacts(mesh, (int)(positions.item_count * artifactFactor));
            return mesh;
        }
        public static void DeleteArtifacts(this MeshHandle p, int artifactDefinition) 
            => Editing.Delete.DeleteTriangleMeshArtifacts(p, artifactDefinition);
        public static void DeleteVertices(this MeshHandle p, int[] vertices)
            => Editing.Delete.DeleteTriangleMeshVertices(p, vertices);
        public static void DeleteFaces(this MeshHandle p, int[] faces)
            => Editing.Delete.DeleteTriangleMeshTriangles(p, faces);
        public static int[] HalfHoleToFullHole(this MeshHandle p, float[] positions)
            => Editing.Holes.TriangleMeshHalfHoleToFullHole(p, positions);
        /// <summary>
        /// Holes returned here can be passed one at a time to FillHole.
        /// </summary>
        public static Component[] GetHoles(this MeshHandle p) 
            => Editing.Holes.TriangleMeshDetectHoles(p);
        public static void FillHole(this MeshHandle p, Component hole)
            => Editing.Holes.RepairTriangleMeshFillHole(p, hole);
        public static int[] GetSelfIntersections(this MeshHandle p) 
            => Editing.Intersections.TriangleMeshGetSelfIntersections(p);

        public static void DeleteExactDuplicateVertices(this MeshHandle p)
            => Editing.Merge.DeleteTriangleMeshExactDuplicateVertices(p);
        /// <summary>
        /// The epsilon tolerance is forwarded unchanged; the exact variant above takes none.
        /// </summary>
        public static void DeleteEpsilonDuplicateVertices(this MeshHandle p, float epsilon)
            => Editing.Merge.DeleteTriangleMeshEpsilonDuplicateVertices(p, epsilon);
        public static void DeleteDuplicateTriangles(this MeshHandle p)
            => Editing.Merge.DeleteTriangleMeshDuplicateTriangles(p);

        /// <summary>
        /// Fix broken surface.
        /// This only takes the biggest hole which might be dilated.
        /// </summary>
        public static void DeleteNonManifoldExceptBiggestHole(this MeshHandle p, int dilate = 0)
            => Abbreviations.DeleteNonManifoldExceptBiggestHole(p, dilate);
        /// <summary>
        /// Forwards to Abbreviations with the same handle.
        /// </summary>
        public static void DeleteSelfIntersections(this MeshHandle p)
            => Abbreviations.DeleteSelfIntersections(p);
    }
}
