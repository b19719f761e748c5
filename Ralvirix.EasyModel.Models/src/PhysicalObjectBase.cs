using System.Runtime.Serialization;
using HelixToolkit.SharpDX.Core;
using prirotra.DotNet;
using prirotra.HelixSharpDx;

namespace Ralvirix.EasyModel.Models {
  /// <summary>
  /// A part of the dental model (jaw bone, quadrant, tooth spot modifier, attachment, gingiva cut):
  /// a node of the pose hierarchy with a name, the jaw bone it belongs to, the order it is part of,
  /// a preview mesh (Agent) and caches to clear.
  /// </summary>
  [DataContract]
  public abstract class PhysicalObjectBase : ModelValidatableBase, SharpDxIinPoseHierarchy, IHasCache {
    private string _Name;
    private int _JawBoneTypeId = Catalogue.JawBoneTypeId_None;
    [DataMember(Name = "pose-local")]
    private SharpDxPose _PoseLocal = SharpDxPose.Default;
    private OrderPrintCreatable _InOrder;
    private bool _IsEditingDone;

    protected PhysicalObjectBase() { }

    /// <summary>Copies name and pose; the copy belongs to no order, spot or parent yet.</summary>
    protected PhysicalObjectBase(PhysicalObjectBase original) {
      _Name = original._Name;
      _PoseLocal = original._PoseLocal;
    }

    public string Name { get => _Name; set => SetProperty(ref _Name, value); }

    /// <summary>0 = maxilla, 1 = mandible, -1 = none.</summary>
    public int JawBoneTypeId { get => _JawBoneTypeId; set => SetProperty(ref _JawBoneTypeId, value, JawBoneTypeIdChanged); }

    protected virtual void JawBoneTypeIdChanged(int from, int to) { }

    public virtual SharpDxPose PoseLocal { get => _PoseLocal; set => SetProperty(ref _PoseLocal, value); }

    public SharpDxIinPoseHierarchy PoseParent { get; set; }

    public SharpDxPose PoseTotal() => SharpDxInPoseHierarchyExtensions.PoseTotal(this);

    /// <summary>Pose in the coordinates of the jaw bone's base: the base pose plus the total pose.</summary>
    public SharpDxPose ToBase => ((InJawBone ?? PoseParent as JawBone)?.BasePose ?? SharpDxPose.Default) + PoseTotal();

    public OrderPrintCreatable InOrder { get => _InOrder; set => SetProperty(ref _InOrder, value, InOrderChanged); }

    protected virtual void InOrderChanged(OrderPrintCreatable from, OrderPrintCreatable to) { }

    public Jaw InJaw => InOrder?.EditJaw;

    /// <summary>The bone of the order's jaw selected by JawBoneTypeId; null without order or with an invalid id.</summary>
    public JawBone InJawBone => InJaw is { } jaw && JawBoneTypeId >= 0 && JawBoneTypeId < jaw.Bones.Count ? jaw.Bones[JawBoneTypeId] : null;

    /// <summary>Set once the user has edited the parameters on purpose, so preferences no longer reset them.</summary>
    [DataMember(Name = "is-editing-done")]
    public bool IsEditingDone { get => _IsEditingDone; set => SetProperty(ref _IsEditingDone, value); }

    /// <summary>Preview mesh for the viewport; null when there is none.</summary>
    public virtual MeshGeometry3D Agent => null;

    public virtual bool AgentSmooth => false;

    public virtual void ClearCache(int variant = 0) { }
  }
}
