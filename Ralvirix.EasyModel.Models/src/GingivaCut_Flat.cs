/*
 * Builds a flat gingiva band as a swept mesh along a segment of the jaw ridge, keeping the same
 * height all around. PrepareGingivaStep samples the ridge from Start to End and places a
 * four-corner cross-section at each sample. It joins each section to the previous one with side
 * quads, caps both ends, then refines and welds the mesh. GenerateKeepShape calls it twice: with
 * no spacing to assign Analogue, and with Spacing to return a smaller kept shape. GenerateAnalogue
 * reads KeepShape before returning _Analogue.
 */
using System;
using System.Linq;
using prirotra.Mesh.Sharp;
using HelixToolkit.SharpDX.Core;
using SharpDX;
using prirotra.Wpf.Dental;
using Ralvirix.EasyModel.Models.Operations;
using prirotra.MeshHelixSharpDx;
using g3;
using prirotra.MeshGeometry3Sharp;
using prirotra.DotNet;
using prirotra.HelixSharpDx;
using static Ralvirix.Models.Data.CatalogueTexts;
using prirotra.Mesh.Sharp.Dental;
using prirotra.Mesh.Sharp.Editing;

namespace Ralvirix.EasyModel.Models
{
  // Una versión de GingivaCut que hace una cinta estrecha con la misma altura todo alrededor
  public class GingivaCut_Flat : GingivaCut
  {
    /// <summary>
    /// A spacingInside of zero gives the outer band. A positive value narrows both widths by that
    /// amount, lowers the top and raises the bottom by it, and pulls both end caps inward along the
    /// tangent, giving a smaller solid.
    /// </summary>
    protected PhysicalGeometry PrepareGingivaStep(JawRidge pRidge, float spacingInside = 0.0f)
    {
      float height = (float)Height;
      var mb = new MeshBuilder(true);
      float prevSlope = 0.0f;
      float prevFloorExtraLength  = 0.0f;
      var points = new Vector3[4];
      var prevPoints = new Vector3[4];

      // When Rounded, about 60 sections per unit of ridge parameter are used, with at least 2;
      // Start 0 and End 0.5 give 30 sections. Otherwise only the two end sections are built,
      // giving a straight prism.
      int nSamples = Rounded ? Math.Max(2, (int)(60 * (End - Start))) : 2;
      for (int i = 0; i < nSamples; ++i)
      {
        // a runs from 0 to 1 inclusive, and nSamples is never below 2, so the division is never by
        // zero. Ridge position, tilt and roll are all interpolated linearly with it.
        double a = i / (double)(nSamples - 1);
        double x = Start * (1.0 - a) + End * a;
        double curveAngle = StartAngle * (1.0 - a) + EndAngle * a;
        double curveRollAngle = StartRollAngle * (1.0 - a) + EndRollAngle * a;

        var sample = pRidge.Evaluate3D(x);
        // Plane with a diagonal
        var plane = new Tuple<Vector3, Vector3, Vector3>(sample.Position.ToSharpDX(), sample.Normal.ToSharpDX(), sample.Tangent.ToSharpDX());

        // Top corners 0 and 1 sit 5 units above the ridge sample. They lie WidthIn inward and
        // WidthOut outward along the normal, skewed along the tangent by tan(curveAngle), and
        // pulled back by the roll offset, which scales with that same 5-unit rise.
        Vector3 aboveRidge = Vector3.Up * 5.0f;
        Vector3 downTwist = plane.Item3 * GeometryOperationHelpers.TangentOfAngle(curveRollAngle) * aboveRidge.Y; // Rotate points down when flexing towards the back end of the anatomic arch (last molars)

        // Square or Trapezoid
        points[0] = aboveRidge + plane.Item1 - (plane.Item2 + plane.Item3 * GeometryOperationHelpers.TangentOfAngle(curveAngle)) * ((float)WidthIn - spacingInside) - downTwist;
        points[1] = aboveRidge + plane.Item1 + (plane.Item2 + plane.Item3 * GeometryOperationHelpers.TangentOfAngle(curveAngle)) * ((float)WidthOut - spacingInside) - downTwist;

        // tOut is the floor drop across the full width. A positive value deepens only the outer
        // bottom corner (2) and a negative one only the inner corner (3), because each side takes
        // Math.Max with zero.
        float tOut = GeometryOperationHelpers.TangentOfAngle(FloorAngle) * (float)(WidthOut + WidthIn);
        float slope = (float)FloorAngleAlong;
        // The along-ridge slope ramps linearly. A positive FloorAngleAlong grows from 0 at Start
        // to its full value at End; a negative one shrinks from full to 0. With FloorAngleAlong 2
        // and a 0.5, slope is 1, and its absolute value deepens both bottom corners equally.
        slope *= FloorAngleAlong > 0 ? (float)a : (1.0f - (float)a);
        prevSlope = slope;
        float floorExtraLength = 1.0f;
        prevFloorExtraLength  = prevSlope * floorExtraLength;
        Vector3 downTwistBottom = plane.Item3 * GeometryOperationHelpers.TangentOfAngle(curveRollAngle) * height;
        points[2] = points[1] - aboveRidge - new Vector3(0.0f, height + Math.Max(0.0f, tOut) + Math.Abs(prevSlope), 0.0f) + downTwistBottom + // Rotate points down when flexing towards the back end of the anatomic arch (last molars)
                                             downTwist;
        points[3] = points[0] - aboveRidge - new Vector3(0.0f, height + Math.Max(0.0f, -tOut) + Math.Abs(prevFloorExtraLength), 0.0f) + downTwistBottom + // Rotate points down when flexing towards the back end of the anatomic arch (last molars)
                                             downTwist;

        // Top corners move down and bottom corners up, so the hollowed piece is 2 × spacingInside
        // shorter than the outer band.
        Vector3 spacingUp = Vector3.Up * spacingInside;
        for (int j = 0; j < 2; ++j)
        {
          points[j] -= spacingUp;
          points[j + 2] += spacingUp;
        }

        // The first section is pushed forward along the tangent before its cap is added. It is
        // stored in prevPoints afterwards, so the first side quads use the shifted corners too.
        if (i == 0)
        {
          for (int k = 0; k < 4; ++k)
          {
            points[k] += plane.Item3 * spacingInside;
          }
          mb.AddQuad(points[0], points[1], points[2], points[3]);
        }

        // The last section is pulled back along the tangent before both its cap and the final side
        // quads are built. Its corners are listed in reverse order from the first cap, so the two
        // caps face opposite ways.
        if (i == nSamples - 1) // Last quad
        {
          for (int j = 0; j < 4; ++j)
          {
            points[j] -= plane.Item3 * spacingInside;
          }
          mb.AddQuad(points[1], points[0], points[3], points[2]);
        }

        // These four quads join this section to the previous one: the inner wall, the outer wall,
        // the bottom and the top.
        if (i > 0) // Mid quads
        {
          mb.AddQuad(points[3], points[0], prevPoints[0], prevPoints[3]);
          mb.AddQuad(points[1], points[2], prevPoints[2], prevPoints[1]);
          mb.AddQuad(points[2], points[3], prevPoints[3], prevPoints[2]);
          mb.AddQuad(points[0], points[1], prevPoints[1], prevPoints[0]);
        }

        // Values are copied rather than the array reference, because points is overwritten on the
        // next sample.
        for (int j = 0; j < points.Length; ++j)
        {
          prevPoints[j] = points[j];
        }
      }

      // Four passes of linear subdivision refine the mesh without changing its shape.
      for (int i = 0; i < 4; ++i)
      {
        mb.SubdivideLinear();
      }

      var result = new PhysicalGeometry(mb.ToMeshGeometry3D());
      // Each AddQuad adds its own corners, so coincident vertices are welded before the triangles
      // are synced back.
      result.At2Mesh.DeleteEpsilonDuplicateVertices();
      result.SyncFromSource_PositionsAndTriangles();
      return result;
    }

    protected override MeshHandle GenerateAnalogue()
    {
      var keepShape = KeepShape;
      return _Analogue;
    }

    protected override PhysicalGeometry GenerateKeepShape()
    {
      // With no jaw bone there is no ridge, and both shapes stay unbuilt.
      if (InJawBone == null)
        return null;

      // Rectangular de una altura, para la cinta que crea el surco
      Analogue = PrepareGingivaStep(InJawBone.Ridge).At2Mesh;

      // Rectangular ahuecado a la altura fijada
      return PrepareGingivaStep(InJawBone.Ridge, spacingInside: (float)Spacing);
    }

    protected override PhysicalGeometry GenerateKept()
    {
      return base.GenerateKept();
    }

    public static GingivaCut_Flat Instantiate(OrderPrintCreatable context, int jawBoneTypeId)
    {
      var result = new GingivaCut_Flat();
      result.JawBoneTypeId = jawBoneTypeId;
      result.PoseLocal = context.EditJaw.Bones![jawBoneTypeId].BasePose;
      return result;
    }

    protected override void JawBoneTypeIdChanged(int from, int to)
    {
      base.JawBoneTypeIdChanged(from, to);
    }

    protected override void UpdateName()
    {
      base.UpdateName();

      // Type 0 is labelled maxilla and every other id mandible. Start and End are shown as
      // percentages, so 0.25 and 0.75 give "25.0 - 75.0".
      string scanTypeTxt = JawBoneTypeId == 0 ? ScanType_Maxilla : ScanType_Mandible;
      Name = string.Format("{0} {1} {2:f1} - {3:f1}",
                           ScanType_Gingiva,
                           scanTypeTxt,
                           Start * 100.0,
                           End * 100.0);
    }
  }
}
