/*
 * Builds a gingiva piece that follows a closed seam drawn on the repaired scan. GenerateLid cuts
 * the scan along TheSurfaceSeam. GenerateKeepShape poses that lid, stamps a gingiva shape from it,
 * and clips the kept and analogue meshes against two offset skins of the lid. Agent gives a
 * phong-broken display copy of Kept. AgentCache wraps it and is invalidated whenever Kept changes
 * or the cache is cleared, while Height or Spacing changes call UpdateCutMesh.
 */
using System;
using System.ComponentModel;
using System.Threading;
using prirotra.DotNet;
using prirotra.HelixSharpDx;
using prirotra.Mesh.Sharp;
using prirotra.Mesh.Sharp.Dental;
using prirotra.MeshGeometry3Sharp;
using prirotra.MeshHelixSharpDx;
using HelixToolkit.SharpDX.Core;
using Ralvirix.EasyModel.Models.Operations;
using static Ralvirix.Models.Data.CatalogueTexts;

namespace Ralvirix.EasyModel.Models
{
  // Una versión de GingivaCut que sigue una costura libre sobre el escaneo
  public class GingivaCut_Freeform : GingivaCut, IHasAsyncAgent
  {
    public override MeshGeometry3D Agent
    {
      get
      {
        // Returns null when nothing is kept. If building the display copy throws, the error is
        // reported and the plain Kept geometry is returned instead.
        var kept = Kept;
        if (kept == null)
          return null;

        try
        {
          var copy = kept.At2Mesh.Copy();
          copy.ApplyPhongBreak(0.8f);
          return copy.ToHelixSharpDx();
        }
        catch (Exception ex)
        {
          ErrorHandling.DealMessageError(ex, 1);
        }
        return kept.Geometry;
      }
    }

    /// <summary>
    /// The seam must be closed and have at least three points.
    /// </summary>
    public bool IsAgentAvailable => TheSurfaceSeam.Points.Count >= 3 && TheSurfaceSeam.Closed;

    public LazyCache<MeshGeometry3D> AgentCache { get; }

    protected override MeshHandle GenerateAnalogue()
    {
      var keepShape = KeepShape;
      return _Analogue;
    }

    protected override PhysicalGeometry GenerateKeepShape()
    {
      // Returns null without a jaw bone or lid, or when any step throws. Boolean failures go to
      // their own handler before the general one.
      if (InJawBone == null)
        return null;
      if (Lid == null)
        return null;

      try
      {
        float height = (float)Height;
        var lid = Lid.Copy();
        // The lid is moved into the jaw's combined base and total pose before the stamp and skins
        // are built from it.
        lid.Transform((InJawBone.BasePose + InJawBone.PoseTotal()).ToMatrix().ToDoubleArray());
        var lidG3 = prirotra.MeshGeometry3Sharp.Convert.ToG3(lid);
        // Bounds grow by Height so that the thickest skin still fits inside the sampled box.
        var bounds = lidG3.CachedBounds.Expanded(Height);
        var skin = new SkinSdf(lidG3);

        var kept = lid.Copy();
        double spacing = (float)Spacing;
        var analogue = Gingivas.CreateGingivaStamp(kept, 5.0, (float)Spacing, spacing, 0.5);
        kept = kept.ToCleanManifold(null, null);
        analogue = analogue.ToCleanManifold(null, null);

        // Piel interior y exterior alrededor de la tapa
        skin.Tickness = height - Spacing;
        var innerSkin = skin.Render(bounds, 0.5, 0.02f);
        skin.Tickness = height;
        var outerSkin = skin.Render(bounds, 0.5, 0.02f);

        analogue = BooleanOperations.Compute(BooleanOperations.OPERATION_INTERSECTION,
                                             new BooleanOperations.Parameters(analogue, Constants.IDENTITY_ARRAY, outerSkin, Constants.IDENTITY_ARRAY, 0.0078125));
        kept = BooleanOperations.Compute(BooleanOperations.OPERATION_INTERSECTION,
                                         new BooleanOperations.Parameters(kept, Constants.IDENTITY_ARRAY, innerSkin, Constants.IDENTITY_ARRAY, 0.0078125));

        Analogue = analogue;
        return new PhysicalGeometry(kept);
      }
      catch (BooleanOperations.Failed ex)
      {
        GeometryOperationHelpers.DealBooleanFailed(ex);
      }
      catch (Exception ex)
      {
        ErrorHandling.DealMessageError(ex, 1);
      }
      return null;
    }

    protected override PhysicalGeometry GenerateKept()
    {
      return base.GenerateKept();
    }

    /// <summary>
    /// If cutting along the seam throws, the error is reported and the base lid is used.
    /// </summary>
    protected override MeshHandle GenerateLid()
    {
      if (InJawBone == null)
        return null;

      try
      {
        var scan = InJawBone.ScanRepaired.Value;
        return GeometryOperationHelpers.CutAndExtractAlongSeam(TheSurfaceSeam, scan.At2Mesh, CancellationToken.None);
      }
      catch (Exception ex)
      {
        ErrorHandling.DealMessageError(ex, 1);
      }
      return base.GenerateLid();
    }

    public GingivaCut_Freeform()
    {
      Height = 1.0;
      // The cache builds its value only on demand, through CreateAgentOperation.
      AgentCache = new LazyCache<MeshGeometry3D>(CreateAgentOperation);
    }

    public static GingivaCut_Freeform Instantiate(OrderPrintCreatable context, int jawBoneTypeId)
    {
      var result = new GingivaCut_Freeform();
      result.JawBoneTypeId = jawBoneTypeId;
      result.PoseLocal = context.EditJaw.Bones![jawBoneTypeId].BasePose;
      return result;
    }

    protected override void UpdateName()
    {
      base.UpdateName();

      string scanTypeTxt = JawBoneTypeId == 0 ? ScanType_Maxilla : ScanType_Mandible;
      Name = ScanType_Gingiva + " " + string.Format(GingivaSubtractive_Name, scanTypeTxt);
    }

    protected override void OnPropertyChanged(PropertyChangedEventArgs args)
    {
      base.OnPropertyChanged(args);

      if (args.PropertyName == nameof(Height))
      {
        UpdateCutMesh(1);
      }
      if (args.PropertyName == nameof(Spacing))
      {
        UpdateCutMesh(1);
      }
      if (args.PropertyName == nameof(Kept))
      {
        AgentCache.Invalidate();
      }
    }

    public override void ClearCache(int variant = 0)
    {
      base.ClearCache(variant);
      AgentCache.Invalidate();
    }

    private ValueOperation<MeshGeometry3D> CreateAgentOperation()
    {
      // Agent and the lid pose are read now, on the calling thread. The operation returns that
      // agent when there is one; otherwise it regenerates the lid and returns it in the captured
      // pose.
      var syncAgent = Agent;
      var lidPose = InJawBone == null ? SharpDxPose.Default : InJawBone.BasePose + InJawBone.PoseTotal();

      return new ValueOperation<MeshGeometry3D>(cancel =>
      {
        if (syncAgent != null)
          return syncAgent;

        var lid = GenerateLid();
        if (lid == null)
          return null;
        lid.Transform(lidPose.ToMatrix().ToDoubleArray());
        return lid.ToHelixSharpDx();
      });
    }
  }
}
