using prirotra.Mesh.Sharp;
using prirotra.MeshGeometry3Sharp;
using Ralvirix.Models.Data;

namespace Ralvirix.EasyModel.Models.Operations {
  public static class EditOperations {
    /// <summary>
    /// Tidies the result of a boolean operation: merges vertices closer than the duplicate epsilon
    /// and drops degenerate and duplicate triangles; with toClosedManifold the mesh is also
    /// replaced by its clean closed manifold.
    /// </summary>
    public static void BooleanCleanup(ref MeshHandle mesh, bool toClosedManifold) {
      mesh.DeleteEpsilonDuplicateVertices(Constants.DUPLICATE_EPSILON);
      mesh.DeleteDegenerateTriangles();
      mesh.DeleteDuplicateTriangles();
      if (toClosedManifold)
        mesh = mesh.ToCleanManifold(ManifoldDefinitions.Closed);
    }
  }
}
