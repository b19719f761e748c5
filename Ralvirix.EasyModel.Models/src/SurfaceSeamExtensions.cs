using prirotra.DotNet;
using g3;
using prirotra.HelixSharpDx;
using Ralvirix.EasyModel.Models.Operations;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Ralvirix.EasyModel.Models
{
  public static class SurfaceSeamExtensions
  {
    /// <summary>
    /// Creates a copy of the np mesh seam projects the vertices
    /// onto the nearest point on current mesh, measured euclidean distance.
    /// </summary>
    public static SurfaceSeam Project(this SurfaceSeam model, IProjectionTarget projectionTarget)
    {
      var res = new SurfaceSeam()
      {
        Closed = model.Closed
      };

      res.Points.AddRange(
        model.Points.Select(
          t => new SurfaceSample()
          {
            Position = projectionTarget.Project(t.Position.ToGeometry3Sharp(), -1).ToSharpDx()
          })
      );

      return res;
    }

    /// <summary>
    /// Uses G3 libraries to project the noodle geometry to the EM world.
    /// </summary>
    public static HelixToolkit.SharpDX.Core.MeshGeometry3D ToNoodleGeometryUsingG3(this SurfaceSeam model)
    {
      // A tube needs at least two points; callers must handle null.
      if (model.Points.Count < 2)
        return null;

      float seamSize = 0.1875f /* mm */;
      // Squared threshold of twice the seam size squared, about 0.07 mm squared, so kept points
      // lie more than about 0.265 mm apart and near-duplicates do not twist the tube.
      float sizeSq = seamSize * seamSize * 2;
      int seamCircleSamples = 8;
      bool isFirst = true;
      var points = new List<Vector3d>();
      foreach (var np in model.Points)
      {
        var p = np.Position.ToGeometry3Sharp();
        if (isFirst)
        {
          points.Add(p);
          isFirst = false;
        }
        else if ((p - points[points.Count - 1]).LengthSquared > sizeSq)
        {
          points.Add(p);
        }
      }
      if (points.Count < 2)
        return null;
      // The tube cross-section is an 8-sided circle of radius 0.09375 mm, giving a diameter equal
      // to seamSize.
      var tg = new TubeGenerator(new DCurve3(points, model.Closed), g3.Polygon2d.MakeCircle(seamSize * 0.5f, seamCircleSamples, 0)) { Capped = false };
      tg.Clockwise = false;
      tg.ClosedLoop = model.Closed;
      tg.NoSharedVertices = false;
      tg.WantUVs = false;
      tg.WantNormals = true;
      var mg = tg.Generate();
      var simpleMesh = mg.MakeSimpleMesh();
      return simpleMesh.ToSharpDx();
    }
  } // (class)
}
