/*
 * Defines the clamp form of the xSNAP attachment, with spacing, angle and joint-scale parameters.
 * The angle selects a set of three archived meshes (top, bottom, joint), which CurrentVariant
 * loads lazily. A variant change invalidates both parts. Parameter changes invalidate the variant
 * or only the parts they affect. The joint scale can take its default from preferences. When the
 * order's print model shape is a quadrant, the attachment counts as single-part and Spacing is
 * hidden.
 */
#nullable enable
using System.Runtime.Serialization;
using Ralvirix.EasyModel.Localization;
using prirotra.DotNet;
using prirotra.HelixSharpDx;
using prirotra.Mesh.Sharp;
using Ralvirix.Models.Operations;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Ralvirix.EasyModel.Models.Operations;
using Ralvirix.Models;
using Polyhedron = prirotra.Mesh.Sharp.MeshHandle;

namespace Ralvirix.EasyModel.Models {

  public class Attachment_xSNAP_Clamp : Attachment_xSNAP_Base, IAffectedByPreferences {
    protected const float SPACING_FATNESS = 12f;
    
    protected readonly LazyCache<Variant> CurrentVariant;
    /// <summary>
    /// Passed by reference to the shared preferences helper, which may update it. It is serialized
    /// with the model.
    /// </summary>
    [DataMember(Name = "is-parameter-set-considered")] protected bool _IsParameterSetConsidered;
    
    /// <summary>
    /// A single-part clamp leaves Spacing out of the loose parameters.
    /// </summary>
    public override System.Collections.Generic.IReadOnlyList<NumberParameter> AllLooseParameters => IsSinglePart ? base.AllLooseParameters.Where(t=>t!=Spacing).ToArray() : base.AllLooseParameters;
    public override bool CanChangePositionY => false;

    /// <summary>
    /// Quadrants has one attachment part only, user can select exactly 1 spot here.
    /// </summary>
    public bool IsSinglePart => InOrder?.PrintModelShape?.IsQuadrant == true;

    /// <summary>
    /// How far back from the flat cut to the next axis.
    /// </summary>
    [DataMember(Name = "spacing")] public NumberParameter Spacing { get; }
    
    /// <summary>
    /// What angle have guides for parts placement to be anchored in the injection patter.
    /// </summary>
    [DataMember(Name = "angle")] public NumberParameter Angle { get; }
    
    [DataMember(Name = "joint-scale")] public NumberParameter JointScale { get; }
    
    public void ConsiderPreferences(Preferences source, RemovableParameterSet p) {
      // Writes the preference value into JointScale through the setter lambda, together with 100
      // and the set's default joint-scale percent.
      IAffectedByPreferences.ConsiderPreferencesCommon(p, t=>JointScale.Value = t, 100, p.DefaultXsnapJointScalePercent, ref _IsParameterSetConsidered);
    }

    protected override void InvalidateCaches() {
      base.InvalidateCaches();
      CurrentVariant.Invalidate();
    }

    protected override void InitPartsProper() {
      // no-op, parts are formed on demand & while subscribed to the sate of the parameters
    }
    
    public Attachment_xSNAP_Clamp() {
      // Spacing ranges over 10–60 (default 35) and Angle over 10–45 in steps of 5 (default 30).
      // JointScale ranges over 89–106 (default 100).
      Spacing = new NumberParameter{Name=Strings.String19, Min= 10, Max = 60, Value = 35};
      Angle = new NumberParameter{Name=Strings.Attachment_xSNAP_Clamp_Angle, Min = 10, Max = 45, Step = 5, Value = 30};
      JointScale = new NumberParameter{Name = Strings.Attachment_xSNAP_Clamp_JointScale, Min=89, Max=106, Value=100};
      _IsParameterSetConsidered = false;

      Name =Strings.AttachmentType_xSNAP_Clamp;
      
      CurrentVariant = new LazyCache<Variant>(() => {
        // The angle is read when the cache builds its operation. For an angle of 30 this loads
        // "xSNAP 30 Oberteil.stl", "xSNAP 30 Unterteil.stl" and "xSNAP 30 Gelenkkopf.stl". Only
        // for 35 does the top file name carry a space before ".stl".
        var angle = (int)Angle;
        return new ValueOperation<Variant>((c) => {
          var space = angle == 35 ? " " : "";
          return new Variant(
            PolyhedronExchange.LoadArchiveMesh("Assets/xSNAP", $"xSNAP {angle} Oberteil{space}.stl"),
            PolyhedronExchange.LoadArchiveMesh("Assets/xSNAP", $"xSNAP {angle} Unterteil.stl"),
            PolyhedronExchange.LoadArchiveMesh("Assets/xSNAP", $"xSNAP {angle} Gelenkkopf.stl")
          );
        });
      });
      
      // React & invalidate backing pieces on change
      CurrentVariant.Subscribe((s, e) => {
        foreach (var part in Parts) {
          part.Invalidate();
        }
      });
      
      AddParameters(false, Angle);
      AddParameters(false, [Spacing]);
      AddParameters(true, [JointScale]);
    }
    
    protected override void OnParameterValueChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
      base.OnParameterValueChanged(sender, e);

      // Angle invalidates the variant, which then invalidates both parts through the subscription.
      // JointScale invalidates only part 0. Spacing invalidates both parts directly.
      if (sender == Angle) {
        CurrentVariant?.Invalidate();
      }
      else
      
      if (sender == JointScale) Parts[0]?.Invalidate();
      
      else if (sender == Spacing) {
        foreach (var part in Parts) {
          if (part == null)
            continue;
          part.Invalidate();
        }
      }
    }

    /// <summary>
    /// Moves the property subscription from the previous order to the new one, so only the current
    /// order's shape changes are heard.
    /// </summary>
    protected override void InOrderChanged(OrderPrintCreatable? arg1, OrderPrintCreatable? arg2) {
      base.InOrderChanged(arg1, arg2);
      
      if (arg1 != null) arg1.Unsubscribe(OrderPropChanged);
      if (arg2 != null) arg2.Subscribe(OrderPropChanged, true);
      
    }

    /// <summary>
    /// A PrintModelShape change can flip IsSinglePart. The notification chains into
    /// OnPropertyChanged, which then announces that AllLooseParameters changed.
    /// </summary>
    private void OrderPropChanged(object sender, PropertyChangedEventArgs e) {
      if (e.Is(nameof(OrderPrintCreatable.PrintModelShape))) {
        RaisePropertyChanged(nameof(IsSinglePart));
      }
    }

    protected override void OnPropertyChanged(PropertyChangedEventArgs args) {
      base.OnPropertyChanged(args);
      if (args.PropertyName == nameof(IsSinglePart))
        RaisePropertyChanged(nameof(AllLooseParameters));
    }

    /// <summary>
    /// Holds the top, bottom and joint meshes of one angle. The constructor calls ReadBoundingBox
    /// on each, so that work runs inside the variant's loading operation.
    /// </summary>
    public class Variant {
      public readonly Polyhedron Top;
      public readonly Polyhedron Bottom;
      public readonly Polyhedron Joint;

      public Variant(Polyhedron top, Polyhedron bottom, Polyhedron joint) {
        Top = top;
        Bottom = bottom;
        Joint = joint;
        top.ReadBoundingBox();
        bottom.ReadBoundingBox();
        joint.ReadBoundingBox();
      }
      
    }
  }
}
