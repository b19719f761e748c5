/*
 * Builds a flat holder from a rectangle twice Radius wide and Height plus 0.275 tall. The strip is
 * extruded right by LengthRight and left by LengthLeft, with both ends lifted by BendEndsUp and
 * capped. Between the two extrusions the rectangle's own face is removed to leave an opening for
 * the key. The mesh is then lowered by BottomHeight and duplicate vertices are welded.
 */
using System;
using System.Linq;
using prirotra.Mesh.Sharp.Editing;
using prirotra.MeshGeometry3Sharp;
using g3;

namespace Ralvirix.EasyModel.Models
{
  public class HolderFlatTwoDirections : AttachmentHolderBase
  {
    /// <summary>
    /// Turning geometries off drops the generated Physical.
    /// </summary>
    public void HasGeometriesChanged(bool from, bool to)
    {
      if (!to)
      {
        Physical = null;
      }
    }

    protected override PhysicalGeometry GeneratePhysical()
    {
      float bottomHeight = BottomHeight;
      // Both lengths are clamped to at least 1.1 and written back, so generating can change these
      // properties.
      LengthRight = Math.Max(1.1f, LengthRight);
      LengthLeft = Math.Max(1.1f, LengthLeft);

      // Create the holder
      float bottomDisplacement = 0.275f;
      // The extra 0.275 lengthens the strip, and the translation below shifts it down by that
      // amount.
      float height = Height + bottomDisplacement;
      var creatorHolder = new TrivialRectGenerator { Height = height, Width = 2.0f * Radius };
      creatorHolder.WantUVs = false;
      creatorHolder.WantNormals = true;
      creatorHolder.Clockwise = true;
      var dMesh = creatorHolder.Generate().MakeDMesh();
      MeshTransforms.Rotate(dMesh, Vector3d.Zero, Quaterniond.AxisAngleD(Vector3d.AxisY, -90.0) * Quaterniond.AxisAngleD(Vector3d.AxisX, -90.0));
      MeshTransforms.Translate(dMesh, 0, height * 0.5f - bottomDisplacement, 0);

      // Fill the hole, capping the end
      var loop = (new MeshBoundaryLoops(dMesh, true)).FirstOrDefault();
      foreach (var edge in loop.Edges)
        dMesh.SplitEdgeRecursive(edge, 3);

      // The loop is looked up again after the edge splits, so the extrusion uses the refined
      // boundary.
      loop = new MeshBoundaryLoops(dMesh).FirstOrDefault();
      var extrude = loop.ExtrudeInSteps((Vector3d.AxisX * LengthRight) + Vector3d.AxisY * BendEndsUp, 1.0);
      new SimpleHoleFiller(dMesh, extrude.NewLoop).Fill(-1);

      // Create a hole to allow the key to enter into it.
      var selection = new MeshVertexSelection(dMesh);
      selection.Select(loop.Vertices);
      // The selected faces are those with all three vertices on the original loop, which is the
      // rectangle's face. Removing them opens that side.
      var faceSelection = new MeshFaceSelection(dMesh, selection, 3);
      foreach (int i in faceSelection)
      {
        dMesh.RemoveTriangle(i);
      }

      // Add the ring to cap the other end of the holder.
      loop = (new MeshBoundaryLoops(dMesh)).FirstOrDefault();
      extrude = loop.ExtrudeInSteps(-(Vector3d.AxisX * LengthLeft) + Vector3d.AxisY * BendEndsUp, 1.0);
      new SimpleHoleFiller(dMesh, extrude.NewLoop).Fill(-1);

      // Fit to origin position and scanBone.
      MeshTransforms.Translate(dMesh, 0.0, -bottomHeight, 0.0);

      // Return Holder
      var result = dMesh.ToPrirotra(false);
      result.DeleteTriangleMeshEpsilonDuplicateVertices();
      return new PhysicalGeometry(result);
    }

    public float LengthRight { get; set; } = 1.1f;

    public float LengthLeft { get; set; } = 1.1f;

    public float BendEndsUp { get; set; } = 0;
  }
}
