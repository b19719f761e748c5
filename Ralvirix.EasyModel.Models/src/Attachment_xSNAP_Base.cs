/*
 * Shared base for xSNAP attachments: it holds two lazily built connection parts, indexed by jaw
 * bone type, and a preview mesh built from them. The constructor creates the preview cache first.
 * It then lets the subclass fill the parts only when the SNAP license check passes. Each empty
 * slot gets a placeholder that yields no mesh, and every part is subscribed so that its changes
 * invalidate the preview. Pose changes and cache resets invalidate the parts.
 */
#nullable enable

using System;
using System.Linq;
using System.Threading;
using prirotra.DotNet;
using prirotra.HelixSharpDx;
using prirotra.Mesh.Sharp;
using prirotra.MeshHelixSharpDx;
using HelixToolkit.SharpDX.Core;
using Ralvirix.Models.Operations;

namespace Ralvirix.EasyModel.Models {
  public abstract class Attachment_xSNAP_Base : AttachmentBase, IHasAsyncAgent {
    /// <summary>
    /// Connection bits for both body sides
    /// </summary>
    protected readonly LazyCache<MeshHandle?>[] Parts = new LazyCache<MeshHandle?>[2];
    
    /// <summary>
    /// Called from the base constructor, before any derived constructor body has run. Slots it
    /// leaves null are filled with placeholders.
    /// </summary>
    protected abstract void InitPartsProper();
    
    public bool IsAgentAvailable => true;
    public LazyCache<MeshGeometry3D> AgentCache { get; protected set; }
    /// <summary>
    /// The preview comes from AgentCache instead of this property.
    /// </summary>
    public override MeshGeometry3D? Agent => null;
    
    public Attachment_xSNAP_Base() {
      AgentCache = new LazyCache<MeshGeometry3D>(new ValueOperation<MeshGeometry3D>(AgentOperation));
      
      // Load All
      if (WupiCached.CheckLicense(Ralvirix.Models.ShapeTypeId.SNAP)) {
        InitPartsProper();
      }
      
      // After this loop both slots are non-null, which lets later code use Parts without null
      // checks.
      for (var j = 0; j < 2; j++) {
        Parts[j] ??= new LazyCache<MeshHandle?>(new ValueOperation<MeshHandle?>(cancel => null)); // placeholder part yielding no mesh
      }

      foreach (var part in Parts) {
        if (part == null)
          continue;
        part.Subscribe(PartChanged);
      }
    }

    protected override void InvalidateCaches() {
      base.InvalidateCaches();
      AgentCache.Invalidate();
      foreach (var part in Parts) part.Invalidate();
    }

    public override void AttachPre(ref MeshHandle to, JawBone toJawBone) {
      // The part may yield null, as the placeholder does; the target then stays as it is.
      var partHere = Parts[toJawBone.JawBoneTypeId];
      if (partHere.Value == null) return;
        // The part is placed with the jaw bone's base pose plus this attachment's total pose.
        var toHereDxXform = (toJawBone.BasePose + this.PoseTotal()).ToMatrix().ToDoubleArray();
        to = BooleanOperations.BooleanUnion(to, partHere.Value, toHereDxXform, 0.25);
    }

    protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args) {
      base.OnPropertyChanged(args);
      if (args.PropertyName == nameof(PoseLocal)) {
        foreach (var part in Parts) part.Invalidate();
      }
    }
    
    /// <summary>
    /// Combines the value of each part into one mesh, then applies the Phong break and converts the
    /// result to Helix geometry.
    /// </summary>
    private MeshGeometry3D? AgentOperation(CancellationToken cancel) {
      var mesh = Mesh.CombineTriangleMeshes(Parts.Select(t => t.Value));
      mesh.ApplyPhongBreak(0.95);
      return mesh.ToHelixSharpDx();
    }
    
    /// <summary>
    /// Any part change marks the preview stale, so it is rebuilt on the next read.
    /// </summary>
    private void PartChanged(object? s, System.ComponentModel.PropertyChangedEventArgs e) => AgentCache.Invalidate();
  }
}
