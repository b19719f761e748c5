/*
 * Builds a round holder from a capped cylinder of Radius whose height is Height plus 0.275. When
 * Length exceeds 1.05, only a half cylinder is generated. Its triangles with a centroid z below
 * 0.01 are removed, and the open boundary is extruded along −Z by Length and capped. The result is
 * lowered by BottomHeight plus 0.275 and its duplicate vertices are welded.
 */
using System.Linq;
using prirotra.DotNet;
using prirotra.Mesh.Sharp;
using prirotra.Mesh.Sharp.Editing;
using prirotra.MeshGeometry3Sharp;
using prirotra.MeshHelixSharpDx;
using g3;
using HelixToolkit.SharpDX.Core;
using SharpDX;

namespace Ralvirix.EasyModel.Models
{
  public class HolderRoundOneDirection : AttachmentHolderBase
  {
    public bool IsExtending => Length > 1.05f;

    public float Length { get; set; } = 1.1f;

    protected override PhysicalGeometry GeneratePhysical()
    {
      float bottomHeight = BottomHeight;
      // One cap slice is used per 5 degrees. A full turn gives 72, so the cylinder has 37 slices;
      // a half turn gives 36 and 19 slices.
      int rot = IsExtending ? 180 : 360;
      int numCapSlices = rot / 5;

      // Create the holder
      float bottomDisplacement = 0.275f;
      float height = Height + bottomDisplacement;
      var creatorHolder = new CappedCylinderGenerator
      {
        BaseRadius = Radius,
        TopRadius = Radius,
        Height = height,
        NoSharedVertices = false,
        Slices = 1 + (numCapSlices / 2),
        WantUVs = false,
        WantNormals = true,
        Clockwise = true,
        StartAngleDeg = 0,
        EndAngleDeg = rot
      };
      var dMesh = creatorHolder.Generate().MakeDMesh();

      // Extend the holder to the left
      if (IsExtending)
      {
        foreach (var t in dMesh.TriangleIndices())
        {
          var c = dMesh.GetTriCentroid(t);
          // Removing these triangles opens the half cylinder at z = 0, so the boundary loop found
          // next can be extruded.
          if (c[2] < 0.01f)
            dMesh.RemoveTriangle(t);
        }

        var loop = (new MeshBoundaryLoops(dMesh, true)).FirstOrDefault();
        foreach (var edge in loop.Edges)
          dMesh.SplitEdgeRecursive(edge, 3);

        loop = new MeshBoundaryLoops(dMesh, true).FirstOrDefault();
        // The loop is fetched again after splitting, so the extrusion uses the refined boundary
        // edges.
        var extrude = loop.ExtrudeInSteps(-Vector3d.AxisZ * Length, 1.0);
        new SimpleHoleFiller(dMesh, extrude.NewLoop).Fill(-1);
      }

      // Fit to origin position and scanBone.
      MeshTransforms.Translate(dMesh, 0.0, -bottomHeight - bottomDisplacement, 0.0);

      // Return Holder
      var result = dMesh.ToPrirotra(false);
      result.DeleteTriangleMeshEpsilonDuplicateVertices();
      return new PhysicalGeometry(result);
    }
  }
}
