/*
 * Defines the bar form of the xSNAP attachment, whose two pieces are archived STLs. The HasGuide
 * switch chooses the "guide" or the "flat" files. CurrentVariant loads both lazily, and any change
 * to it invalidates every part. A change to HasGuide, or a cache reset, invalidates
 * CurrentVariant.
 */
#nullable enable

using System.Runtime.Serialization;
using prirotra.DotNet;
using prirotra.HelixSharpDx;
using prirotra.Mesh.Sharp;
using prirotra.MeshHelixSharpDx;
using HelixToolkit.SharpDX.Core;
using Ralvirix.EasyModel.Localization;
using Ralvirix.Models.Operations;

namespace Ralvirix.EasyModel.Models
{
  [DataContract]
  public class Attachment_xSNAP_Bar : Attachment_xSNAP_Base
  {
    protected const float PINS_BOUNDS_X_WITH_MARGIN = 12.5f;
    
    /// <summary>
    /// Creates a guide chamber for pin that stabilised and aligns attachment on both jaw bones when assembled correctly.
    /// </summary>
    [DataMember (Name = "has-guide")] public BooleanParameter HasGuide { get; }
    
   /// <summary>
   /// Index 0 holds the upper piece and index 1 the lower piece.
   /// </summary>
   protected readonly LazyCache<MeshHandle[]> CurrentVariant;
   /// <summary>
   /// The base constructor calls this before this class's constructor body runs, so it must not
   /// touch HasGuide or CurrentVariant.
   /// </summary>
   protected override void InitPartsProper() {
      // no-op, backing pieces are directly coming from assets.
   }
   
    public Attachment_xSNAP_Bar() {
      HasGuide = new BooleanParameter{Name = Strings.Attachment_xSNAP_Bar_HasGuide, Value = false};

      Name = Localization.Strings.AttachmentType_xSNAP_Bar;

      // HasGuide.Value is read when the cache builds its operation, so the files loaded match the
      // switch at that rebuild.
      CurrentVariant = new LazyCache<MeshHandle[]>(() => {
        var hasGuide = HasGuide.Value;
        return new ValueOperation<MeshHandle[]>(cancel => {
          var stlCoreName = hasGuide
            ? "guide"
            : "flat";

          return [
            PolyhedronExchange.LoadArchiveMesh("Assets/xSNAP-bar", $"xSNAP CenterTable Upper Part {stlCoreName}.stl"),
            PolyhedronExchange.LoadArchiveMesh("Assets/xSNAP-bar", $"xSNAP CenterTable Lower Part {stlCoreName}.stl")
          ];
        });
      });

      // React & invalidate backing pieces on change
      CurrentVariant.Subscribe((s, e) => {
        foreach (var part in Parts) {
          part.Invalidate();
        }
      });
      
      // Registers the switch, so that its changes reach OnParameterValueChanged.
      AddParameters(HasGuide);
    }

    protected override void InvalidateCaches() {
      base.InvalidateCaches();
      CurrentVariant.Invalidate();
    }

    protected override void OnParameterValueChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
      base.OnParameterValueChanged(sender, e);
      
      if (sender == HasGuide) {
        // Invalidating the variant also invalidates the parts through the subscription set in the
        // constructor.
        CurrentVariant.Invalidate();
      }
    }
  }
}
