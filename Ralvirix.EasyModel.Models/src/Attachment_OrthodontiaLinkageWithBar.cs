/*
 * Builds an orthodontic linkage attachment with one flat holder for each of the two jaw bone
 * types. GeneratePhysical takes the base linkage mesh, caches it, sizes and places each holder
 * from that mesh's bounding box, and merges every holder that is tall enough into one mesh.
 * AttachPre relies on that cache and on the holder heights set there, so GeneratePhysical must run
 * before AttachPre, and again after InvalidateCaches. InvalidateCaches clears the cache and each
 * holder's geometry.
 */
#nullable enable

using System;
using prirotra.DotNet;
using prirotra.HelixSharpDx;
using prirotra.Mesh;
using prirotra.Mesh.Sharp;
using prirotra.MeshHelixSharpDx;

namespace Ralvirix.EasyModel.Models
{
  /// <summary>
  /// Holders are indexed by jaw bone type id, so the id passed in through a JawBone must be 0 or 1.
  /// </summary>
  public class Attachment_OrthodontiaLinkageWithBar : Attachment_OrthodontiaLinkage
  {
    /// Local cache of combined linkage + holders
    protected PhysicalGeometry? _LastLinkageParts;

    /// Lower bound of holder height to count it as active one.
    protected const float MINIMUM_HOLDER_HEIGHT = 1f;

    /// Variation - jaw bone type specific local holder models.
    protected HolderFlatTwoDirections[] _Holders = new HolderFlatTwoDirections[2];

    public Attachment_OrthodontiaLinkageWithBar() {
      // For each jaw bone make a separate holder instance.
      for (var j = 0; j < 2; j++) {
        // Both the parent and the pose parent are this attachment, so each holder is posed
        // relative to it.
        var holder = new HolderFlatTwoDirections {
          Parent = this,
          PoseParent = this,

          // Optimized settings for orthodontics onlys
          Radius = 2.5f,
          JawBoneTypeId = j
        };

        _Holders[j] = holder;
      }
      
    }

    /// <summary>
    /// The width is the smaller of two limits. For example, with LastSocketBackHalfWidth 6, a parts
    /// width of 20 and a linkage part width of 8, w = min(5, 10 - 4) = 5 on each side. The height
    /// is the lowest Y of the parts plus 5 plus the holder base: a minimum Y of -8 and a
    /// BottomHeight of 2 give -1, so that holder is skipped.
    /// </summary>
    protected override PhysicalGeometry GeneratePhysical() {
      _LastLinkageParts = base.GeneratePhysical();

      var partsBoundsWorld = _LastLinkageParts.At2Mesh.GetBoundingBox();
      var combinedMesh = _LastLinkageParts.At2Mesh;

      for (var j = 0; j < 2; j++) {
        var holder = _Holders[j];

        // The radius is reset on every rebuild because it also sets the holder's Z offset below.
        holder.Radius = 2.5f;

        // Desired width of the holder.
        var w = System.Math.Min((float) LastSocketBackHalfWidth - 1, partsBoundsWorld.Width * 0.5f - LinkagePartGeometry.Value.At2Mesh.GetBoundingBox().Width * 0.5f);
        holder.LengthRight = holder.LengthLeft = w;

        // Desired height is from the bottom of the linkage parts plus the holder base.
        holder.Height = partsBoundsWorld.Minimum.Y + 5 + holder.BottomHeight;

        if (holder.Height < MINIMUM_HOLDER_HEIGHT) continue;

        // The holder is centred on the parts in X and pushed forward by its radius less the
        // overlap, then carried into the jaw bone's base pose.
        holder.PoseLocal = new SharpDxPose(new SharpDX.Vector3(partsBoundsWorld.Center.X, 0, holder.Radius - OVERLAP), SharpDX.Quaternion.Identity) + InJaw.Bones[j].BasePose;

        // Removing this attachment's local pose brings the holder mesh into the same frame as the
        // cached linkage mesh, so the two can be combined directly.
        var localTransform = (holder.PoseTotal() - PoseLocal).ToMatrix().ToDoubleArray();
        var holderMesh = holder.Physical.At2Mesh.Transformed(localTransform);

        combinedMesh = Mesh.CombineTriangleMeshes(combinedMesh, holderMesh);
      }

      return new PhysicalGeometry(combinedMesh);
    }

    /// <summary>
    /// Reads the cache filled by GeneratePhysical, and also uses the same height threshold, so a
    /// holder skipped there is skipped here too.
    /// </summary>
    public override void AttachPre(ref MeshHandle to, JawBone toJawBone) {
      to = BooleanOperations.BooleanUnion(to, _LastLinkageParts!.At2Mesh, (toJawBone.BasePose + PoseLocal).ToMatrix().ToDoubleArray(), 0.0078125);

      var holder = _Holders[toJawBone.JawBoneTypeId];
      if (holder.Height < MINIMUM_HOLDER_HEIGHT) return;
      to = BooleanOperations.BooleanUnion(to, holder.Physical.At2Mesh, (toJawBone.BasePose + holder.PoseTotal()).ToMatrix().ToDoubleArray(), 0.0078125);
    }

    public override void AttachPost(ref MeshHandle to, JawBone toJawBone) {
      // no-op
    }

    protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args) {
      base.OnPropertyChanged(args);
    }

    /// <summary>
    /// Holder geometry is cleared as well, so that it rebuilds with the size and pose computed on
    /// the next GeneratePhysical.
    /// </summary>
    protected override void InvalidateCaches() {
      base.InvalidateCaches();

      _LastLinkageParts = null;
      foreach (var holder in _Holders) {
        if (holder != null) holder.Physical = null!;
      }
      
    }

  }
}
