/*
 * Models a removable tooth-spot modifier: it keeps serialized geometry parameters and a surface
 * seam, and builds its meshes through a chain of lazy caches. A seam edit invalidates the lid
 * cache, a lid change invalidates the components cache, and a components change invalidates the
 * agent and cleaned-analogue caches. The lid is cut from the order's repaired scan along the seam.
 * It is then moved into the model's local frame and turned into a stump ("analogue") from the
 * parameter array. CombineWith subtracts the cleaned analogue from the running result at the
 * model's pose. Construct must run in every constructor, because it creates the caches and wires
 * their subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using prirotra.DotNet;
using prirotra.HelixSharpDx;
using prirotra.Mesh.Sharp;
using prirotra.Mesh.Sharp.Dental;
using prirotra.MeshGeometry3Sharp;
using prirotra.MeshHelixSharpDx;
using prirotra.Wpf.Dental;
using HelixToolkit.SharpDX.Core;
using SharpDX;
using Ralvirix.EasyModel.Models.Data.Lookup;
using Ralvirix.EasyModel.Models.Operations;
using Ralvirix.Models.Data;
using static prirotra.DotNet.NumericsExtensions;

namespace Ralvirix.EasyModel.Models
{
  /// <summary>
  /// Only the members marked DataMember are persisted: the manufactured-twice flag, the seam, the
  /// rotation-custom flag and the geometry parameters. The caches, Selection and IsAgentAnalogue
  /// are not.
  /// </summary>
  [DataContract]
  public class RemovableBase : ToothSpotModifierBase, IHasSurfaceSeam, IHasAsyncAgent, IAffectedByPreferences
  {
    public const int CLEAR_CACHE_FROM_LID = 1;

    #region Parameters

    [DataMember(Name = "is-manufactured-twice")] private bool _IsManufacturedTwice = false;

    public bool IsManufacturedTwice
    {
      get => _IsManufacturedTwice;
      set => SetProperty(ref _IsManufacturedTwice, value);
    }

    /// <summary>
    /// Returns null when there is no jaw bone, when no spot exists at that offset, or when that
    /// spot's modifier is not a RemovableBase.
    /// </summary>
    public RemovableBase? Neighbour(int offset)
    {
      var h = InJawBone?.ToothSpotOffset(Spot, offset);
      if (h == null)
        return null;
      return h.Modifier as RemovableBase;
    }
    #endregion

    #region Lazy

    private bool _IsAgentAnalogue;

    public bool IsAgentAnalogue
    {
      get => _IsAgentAnalogue;
      set => SetProperty(ref _IsAgentAnalogue, value);
    }

    /// <summary>
    /// Its operation captures IsAgentAnalogue when the operation is created, so a later toggle only
    /// takes effect after OnPropertyChanged invalidates this cache.
    /// </summary>
    public LazyCache<MeshGeometry3D> AgentCache { get; set; } = null!;

    /// <summary>
    /// The geometry for this type is held in AgentCache; this base property is left null.
    /// </summary>
    public override MeshGeometry3D? Agent => null;

    public override bool AgentSmooth => true;
    /// <summary>
    /// Holds the physical lid and the analogue stump built by ComponentsGetter; it depends on
    /// LidCache, PoseLocal and every geometry parameter.
    /// </summary>
    public LazyCache<RemovableComponents> ComponentsCache { get; protected set; }

    /// <summary>
    /// The scan region cut along the seam, still in jaw coordinates; ComponentsGetter moves a copy
    /// into the local frame.
    /// </summary>
    public LazyCache<MeshHandle> LidCache { get; protected set; }
    /// <summary>
    /// A closed-manifold copy of the analogue; this is the mesh CombineWith subtracts.
    /// </summary>
    public LazyCache<MeshHandle> CleanedAnalogueCache { get; protected set; }

    #endregion

    #region Selection

    private ObservableCollection<int> _Selection = new();

    [Obsolete("use PreparationSeam")]
#pragma warning disable 618
    public ObservableCollection<int> Selection
#pragma warning restore 618
    {
      get => _Selection;
      protected set => SetProperty(ref _Selection, value);
    }

    #endregion

    #region Lid Geometry

    [DataMember(Name = "prep-seam")] private SurfaceSeam _TheSurfaceSeam = new SurfaceSeam();

    public SurfaceSeam TheSurfaceSeam => _TheSurfaceSeam;

    /// <summary>
    /// Equals 1/32.
    /// </summary>
    public float ProposedSurfaceSeamThickness => 0.03125f;

    private CancellationTokenSource? _ValidationCts = null;

    #endregion

    #region Parameters

    private bool _IsRotationCustom = false;

    private double _SpacingUpper = 0.100;

    /// <summary>
    /// Stays NaN until Reset, a parameter set or the array setter assigns it; the clamp in the
    /// setter does not turn NaN into a number.
    /// </summary>
    private double _SpacingConeSide = double.NaN;

    private double _SpacingConeBottom = 0.5;

    private double _RimHeight = 1.0d;

    private double _RimDepth = 0.2d;

    private double _ConeHeight = 8.0d;

    private double _ConeAngle = 5.0d;

    private double _HoleDiameter = 2.5d;

    private double _StopperHeight = 4.0d;

    private double _StopperRadiusUpper = 1.0d;

    private double _StopperRadiusLower = 1.5d;

    private double _EyeletRadius = 1.25d;

    private double _EyeletPositionVertical = 3.0d;

    #endregion

    #region Operation

    /// <summary>
    /// A cut needs a closed seam with at least three points, so that the seam encloses an area.
    /// </summary>
    public bool IsAgentAvailable =>
      TheSurfaceSeam.Points.Count >= 3 && TheSurfaceSeam.Closed;

    public RemovableBase() : base()
    {
      Construct();
    }

    public override SharpDxPose PoseLocal
    {
      get => base.PoseLocal;
      // Only the position is taken as given; the rotation is always replaced by
      // EnforcedJawRidgeOrientation, so while in a jaw bone no arbitrary rotation can be stored.
      set
      {
        var q = EnforcedJawRidgeOrientation(value);
        base.PoseLocal = new(value.Position, q);
      }
    }

    /// <summary>
    /// Builds the world pose from the jaw pose plus the requested local pose and finds the nearest
    /// ridge point. It looks along the model's down axis with the ridge normal as up, inverts that
    /// and adds a quarter turn about X. The inverse jaw rotation then maps the result back into the
    /// jaw frame. Without a jaw bone, or if any step throws, the requested rotation is returned
    /// unchanged.
    /// </summary>
    protected Quaternion EnforcedJawRidgeOrientation(
      SharpDxPose unconstrained)
    {
      if (InJawBone is { } inJawBone)
      {
        try
        {
          // Pose of model relative to jaw.
          var pose0 = inJawBone.BasePose +
                      inJawBone.PoseTotal();

          // Pose of both model and jaw relative to world.
          var pose1 = pose0 + unconstrained;

          var nearest = inJawBone.Ridge.ClosestPoint3D(
            pose1.Position.ToDotNet());

          var s = Quaternion.RotationAxis(Vector3.UnitX, MathF.PI / 2);

          // Required orientation of the occlusal base plane of the model
          // relative to the jaw.
          var t = Vector3.Transform(
            Vector3.Down,
            pose1.Rotation);

          // Forward is the model's down direction and up is the ridge normal, so the ridge decides
          // the roll about the down axis.
          var viewUpFromNormal = Quaternion.RotationLookAtRH(t, nearest.Normal.ToSharpDX());
          var inverse = Quaternion.Invert(viewUpFromNormal);
          
          var q0 = inverse*s;
          // Removes the jaw's own rotation so the returned value is relative to the jaw, as
          // PoseLocal expects.
          var q1 = pose0.Inverse.Rotation * q0;
          return q1;
        }
        catch (Exception e)
        {
          // The error is reported and execution falls through to return the unconstrained
          // rotation.
          e.DealMessageError();
        }
      }

      return unconstrained.Rotation;
    }

    protected void EstimateModelPosePosition()
    {
      // Goes through the PoseLocal setter, so the ridge orientation is enforced again for the new
      // centre.
      PoseLocal = new(TheSurfaceSeam.Center, PoseLocal.Rotation);
    }

    /// <summary>
    /// Proposes a rotation that cancels the jaw's total rotation; the PoseLocal setter still
    /// constrains it to the ridge. It then sets IsRotationCustom, so seam edits call this only
    /// until it succeeds once.
    /// </summary>
    protected void InitModelPoseRotation()
    {
      if (InJawBone == null)
        return;

      try
      {
        var p = InJawBone.BasePose + InJawBone.PoseTotal();

        PoseLocal = new(
          PoseLocal.Position,
          p.Inverse.Rotation);

        IsRotationCustom = true;
      }
      catch (Exception e)
      {
        e.DealMessageError();
      }
    }

    protected override void OnPropertyChanged(PropertyChangedEventArgs args)
    {
      base.OnPropertyChanged(args);
      // Any geometry parameter or pose change makes the components stale; through the
      // subscriptions, the agent and the cleaned analogue follow.
      if (args.PropertyName == nameof(SpacingUpper) ||
          args.PropertyName == nameof(SpacingConeSide)
          || args.PropertyName == nameof(RimHeight)
          || args.PropertyName == nameof(RimDepth)
          || args.PropertyName == nameof(ConeHeight)
          || args.PropertyName == nameof(ConeAngle)
          || args.PropertyName == nameof(SpacingConeBottom)
          || args.PropertyName == nameof(HoleDiameter) ||
          args.PropertyName == nameof(StopperHeight) ||
          args.PropertyName == nameof(StopperRadiusUpper) ||
          args.PropertyName == nameof(StopperRadiusLower) ||
          args.PropertyName == nameof(EyeletPositionVertical) ||
          args.PropertyName == nameof(EyeletRadius)
          || args.PropertyName == nameof(PoseLocal)
      )
      {
        // Re-runs the setter's cap against the current ConeHeight. For example, with StopperHeight
        // 8 and ConeHeight lowered to 5, it becomes 3. The cap only lowers the value and never
        // raises it back.
        StopperHeight = StopperHeight;
        ComponentsCache.Invalidate();
      }

      if (args.PropertyName == nameof(IsAgentAnalogue))
      {
        // The agent operation captured the old flag, so it must be rebuilt.
        AgentCache.Invalidate();
      }
    }

    /// <summary>
    /// While a seam edit is in progress, the agent invalidation is skipped here because
    /// OnPrepSeamPropChanged invalidates the agent once at its end. The cleaned analogue is always
    /// invalidated.
    /// </summary>
    private void ComponentsCacheChanged(object sender, PropertyChangedEventArgs e)
    {
      if (!_AccumulateNotifyAgentChanged)
      {
        AgentCache.Invalidate();
      }

      CleanedAnalogueCache.Invalidate();
    }

    protected bool _AccumulateNotifyAgentChanged = false;

    /// <summary>
    /// Sets the accumulate flag so that cascaded component changes do not each invalidate the
    /// agent; finally clears it even if a step throws.
    /// </summary>
    protected void OnPrepSeamPropChanged(object sender, PropertyChangedEventArgs e)
    {
      _AccumulateNotifyAgentChanged = true;

      try
      {
        bool isAgentDependentPropertyChanged = false;

        // Recentring changes PoseLocal, which invalidates ComponentsCache through
        // OnPropertyChanged.
        if (e.Is(nameof(SurfaceSeam.Points)))
        {
          // Position on center of contour
          EstimateModelPosePosition();
          isAgentDependentPropertyChanged = true;
        }

        // A "*" notification skips the rotation setup and the lid invalidation; the agent is then
        // invalidated only if e.Is reported Points.
        if (e.PropertyName != "*")
        {
          if (!IsRotationCustom)
          {
            InitModelPoseRotation();
          }

          LidCache.Invalidate();
          isAgentDependentPropertyChanged = true;
        }

        if (isAgentDependentPropertyChanged) AgentCache.Invalidate();
      }
      finally
      {
        _AccumulateNotifyAgentChanged = false;
      }
    }

    #endregion

    #region Cache

    /// <summary>
    /// AgentCache is created before the subscriptions, because ComponentsCacheChanged uses it. The
    /// subscriptions chain lid to components to agent and cleaned analogue. The copy constructor
    /// calls this too, so a clone gets fresh caches.
    /// </summary>
    protected void Construct()
    {
      AgentCache = new(Agent_Operation);
      TheSurfaceSeam.Subscribe(OnPrepSeamPropChanged);
      CleanedAnalogueCache = new LazyCache<MeshHandle>(new ValueOperation<MeshHandle>(CleanedAnalogueGetter));

      LidCache = new LazyCache<MeshHandle>(LidGetter);
      ComponentsCache = new(ComponentsGetter);
      LidCache.Subscribe(LidCacheChanged);
      ComponentsCache.Subscribe(ComponentsCacheChanged);
    }

    /// <summary>
    /// The lid is cut from the order's edit jaw, so a different order makes it stale.
    /// </summary>
    protected override void InOrderChanged(
      OrderPrintCreatable? arg1,
      OrderPrintCreatable? arg2)
    {
      // Locations are relative to JawBone.
      base.InOrderChanged(arg1, arg2);
      LidCache.Invalidate();
    }

    private void LidCacheChanged(object sender, PropertyChangedEventArgs e)
    {
      ComponentsCache.Invalidate();
    }

    /// <summary>
    /// Aligns the tag's minimum X and Y with the assembly's and puts the tag's bottom margin above
    /// the assembly's top. Example: assembly max Z 10, tag min Z -1, margin 0.5 gives a Z shift of
    /// 11.5, so the tag's bottom sits at 10.5.
    /// </summary>
    public static MeshHandle TagAssembly(
      MeshHandle assembly,
      MeshHandle tag,
      float margin = 0.5f)
    {
      var bbHost = assembly.GetBoundingBox();
      var bbTag = tag.GetBoundingBox();

      var pos = new Vector3(
        bbHost.Minimum.X - bbTag.Minimum.X,
        bbHost.Minimum.Y - bbTag.Minimum.Y,
        bbHost.Maximum.Z + margin - bbTag.Minimum.Z);

      var mm = Matrix.Translation(pos);

      var tagPositioned = tag.Transformed(mm.ToDoubleArray());

      var m = Mesh.CombineTriangleMeshes(assembly, tagPositioned);

      return m;
    }

    public static MeshHandle Assemble(
      ICollection<MeshHandle> p,
      float margin = 0.5f)
    {
      // Uses about the square root of the count as the row count, at least one. For example, 10
      // parts give round(3.16) = 3 rows, and 0 parts give 1.
      int nRows = Math.Max(1, (int) (Math.Round(Math.Sqrt(p.Count))));

      var packed2Dauto = Packing.Packed2Dauto(
        p,
        t =>
        {
          var bb = t.GetBoundingBox();
          // The footprint is width by depth (X and Z) plus the margin, so neighbours keep a gap.
          return new System.Numerics.Vector2(bb.Width + margin, bb.Depth + margin);
        },
        nRows);

      var packed = packed2Dauto.Select(t =>
      {
        var bb = t.Item1.GetBoundingBox();
        var c = bb.Center;
        // Moves each part's box centre onto its packed X/Z spot and its lowest Y to 0, so here Y
        // is the height axis.
        var translate = new System.Numerics.Vector3(
          t.Item2.X - c.X,
          -bb.Minimum.Y,
          t.Item2.Y - c.Z);
        return t.Item1.Transformed(System.Numerics.Matrix4x4.CreateTranslation(translate).Flatten().ToDoubleArray());
      });

      var assembly = Mesh.CombineTriangleMeshes(packed);
      return assembly;
    }

    #endregion

    #region Apply Preferences

    /// <summary>
    /// Parameter sets marked IsForRalvirix always reset the fixed values. The free parameters are
    /// reset only until the user has finished editing.
    /// </summary>
    public void ConsiderPreferences(Preferences source, RemovableParameterSet p)
    {
      // A set marked IsForRalvirix resets the fixed values only. When editing is not done, the
      // full reset below sets them again together with the free parameters.
      if (p.IsForRalvirix)
      {
        Reset(p, false);
      }

      // We don't want to touch the parameters that the user decided
      // to change on purpose.
      if (IsEditingDone)
        return;

      Reset(p);
    }

    #endregion

    #region Attach

    public override bool AttachPre(
      ref MeshHandle currentResult,
      JawBone p,
      OrderPrintCreatable order)
    {
      // Leaves currentResult untouched; the subtraction happens in CombineWith.
      return false;
    }

    #endregion

    #region Deprecated parameters

    /// <summary>
    /// Expects at least 14 values in the AllParametersToArray order, and index 12 is skipped.
    /// ConeHeight is set before StopperHeight, so the stopper cap uses the new cone height. The
    /// radius handlers may adjust each other between the two assignments.
    /// </summary>
    public virtual void SetAllParametersFromArray(double[] p)
    {
      SpacingUpper = p[0];
      SpacingConeSide = p[1];
      RimHeight = p[2];
      RimDepth = p[3];
      ConeHeight = p[4];
      ConeAngle = p[5];
      SpacingConeBottom = p[6];
      HoleDiameter = p[7];
      StopperHeight = p[8];
      StopperRadiusUpper = p[9];
      StopperRadiusLower = p[10];
      EyeletPositionVertical = p[11];
      EyeletRadius = p[13];
    }

    [DataMember(Name = "is-rotation-custom")]
    public bool IsRotationCustom
    {
      get => _IsRotationCustom;
      set { SetProperty(ref _IsRotationCustom, value); }
    }

    [DataMember(Name = "spacing-upper")]
    public double SpacingUpper
    {
      get => _SpacingUpper;
      // Clamped to [0, 2]; for example, 2.5 is stored as 2.
      set { SetProperty(ref _SpacingUpper, Math.Clamp(value, 0, 2)); }
    }

    /// <summary>
    /// In mm.
    /// </summary>
    [DataMember(Name = "spacing-cone-side")]
    public double SpacingConeSide
    {
      get => _SpacingConeSide;
      // Clamped to [-0.1, 0.2]; for example, 0.3 is stored as 0.2.
      set { SetProperty(ref _SpacingConeSide, Math.Clamp(value, -0.1, 0.2)); }
    }

    [DataMember(Name = "spacing-cone-bottom")]
    public double SpacingConeBottom
    {
      get => _SpacingConeBottom;
      set { SetProperty(ref _SpacingConeBottom, value); }
    }

    [DataMember(Name = "rim-height")]
    public double RimHeight
    {
      get => _RimHeight;
      // Negative values become 0, and the result is rounded to two decimals; for example, 1.234
      // becomes 1.23.
      set { SetProperty(ref _RimHeight, Math.Round(Math.Max(0, value), 2)); }
    }

    [DataMember(Name = "rim-depth")]
    public double RimDepth
    {
      get => _RimDepth;
      set { SetProperty(ref _RimDepth, value); }
    }

    [DataMember(Name = "cone-height")]
    public double ConeHeight
    {
      get => _ConeHeight;
      set { SetProperty(ref _ConeHeight, value); }
    }

    [DataMember(Name = "cone-angle")]
    public double ConeAngle
    {
      get => _ConeAngle;
      set { SetProperty(ref _ConeAngle, value); }
    }

    [DataMember(Name = "hole-diameter")]
    public double HoleDiameter
    {
      get => _HoleDiameter;
      set { SetProperty(ref _HoleDiameter, value); }
    }

    [DataMember(Name = "stopper-height")]
    public double StopperHeight
    {
      get => _StopperHeight;
      // Capped at ConeHeight minus 2 using the current cone height; for example, with ConeHeight
      // 10 the value 100 is stored as 8.
      set => SetProperty(ref _StopperHeight, Math.Min(value, ConeHeight - 2));
    }

    [DataMember(Name = "stopper-radius-upper")]
    public double StopperRadiusUpper
    {
      get => _StopperRadiusUpper;
      set
      {
        // The change handler raises StopperRadiusLower whenever this would exceed it.
        SetProperty(ref _StopperRadiusUpper, value, OnStopperRadiusUpperChanged);
      }
    }

    [DataMember(Name = "stopper-radius-lower")]
    public double StopperRadiusLower
    {
      get => _StopperRadiusLower;
      set
      {
        SetProperty(ref _StopperRadiusLower, value, OnStopperRadiusLowerChanged);
      }
    }

    [DataMember(Name = "eyelet-radius")]
    public double EyeletRadius
    {
      get => _EyeletRadius;
      set { SetProperty(ref _EyeletRadius, value); }
    }

    [DataMember(Name = "eyelet-position-vertical")]
    public double EyeletPositionVertical
    {
      get => _EyeletPositionVertical;
      set { SetProperty(ref _EyeletPositionVertical, value); }
    }

    /// <summary>
    /// The order is shared with SetAllParametersFromArray and Stumps.CreateStump. Index 2 is
    /// RimHeight, which ComponentsGetter tests; index 12 is the constant 0.5. ComponentsGetter
    /// appends a fifteenth value.
    /// </summary>
    public virtual double[] AllParametersToArray() =>
      new[]
      {
        SpacingUpper,
        SpacingConeSide,
        RimHeight,
        RimDepth,
        ConeHeight,
        ConeAngle,
        SpacingConeBottom,
        HoleDiameter,
        StopperHeight,
        StopperRadiusUpper,
        StopperRadiusLower,
        EyeletPositionVertical,
        0.5,
        EyeletRadius,
      };

    /// <summary>
    /// Fixed values are set first. ConeHeight is set before StopperHeight, so 1e2 is capped to 8.
    /// SpacingUpper is not touched. Free parameters are set only when a set is given and
    /// includingFreeParameters is true.
    /// </summary>
    public virtual void Reset(
      RemovableParameterSet parameterSet,
      bool includingFreeParameters = true)
    {
      // We keep some constants so that the parameter count is the same for
      // all specialized implementations. This is helpful during testing.
      SpacingConeBottom = 0.5;
      RimHeight = 1.0d;
      RimDepth = 0.2d;
      HoleDiameter = 2.5d;
      StopperRadiusUpper = 1.0d;
      StopperRadiusLower = 1.5d;
      EyeletPositionVertical = 3.0d;
      ConeHeight = 10.0d;
      ConeAngle = 4.0d;

      // Make sure we ever create a closed surface anyway.
      StopperHeight = 1e2;

      if (parameterSet == null || !includingFreeParameters)
        return;

      SpacingConeSide = parameterSet.ValueSpacingSide(Materials);

      // Without eyelet support, the eyelet radius is 0.
      EyeletRadius = parameterSet.ValueIsSupportingEyelet(Materials) ? 1.25d : 0;
    }

    /// <summary>
    /// Unlike the overload, this also resets SpacingUpper. It then tunes SpacingConeSide from the
    /// model and stump material pair and keeps 0.045 if either material is missing or the pair is
    /// not listed. Example: model S50 with stump S30 gives 0.04, and equal S40 materials give
    /// 0.030.
    /// </summary>
    [Obsolete("Unterschied Print/Design im Hinblick auf die Lizenz")]
    public virtual void Reset()
    {
      // We keep some constants so that the parameter count is the same for
      // all specialized implementations. This is helpful during testing.
      SpacingUpper = 0.100;
      SpacingConeSide = 0.045;
      SpacingConeBottom = 0.5;
      RimHeight = 1.0d;
      RimDepth = 0.2d;

      HoleDiameter = 2.5d;

      StopperRadiusUpper = 1.0d;
      StopperRadiusLower = 1.5d;

      EyeletRadius = 1.25d;
      EyeletPositionVertical = 3.0d;

      ConeHeight = 10.0d;
      ConeAngle = 4.0d;

      // Make sure we ever create a closed surface anyway.
      StopperHeight = 100;

      if (Materials?.MaterialStump is not { } stump)
        return;

      if (Materials?.MaterialModel is not { } model)
        return;

      var modelIndex = model.KnownId;
      var stumpIndex = stump.KnownId;

      if (modelIndex == stumpIndex)
      {
        switch (stumpIndex)
        {
          case (int) ShoreIndex.S30:
            SpacingConeSide = 0.045;
            break;
          case (int) ShoreIndex.S40:
            SpacingConeSide = 0.030;
            break;
          case (int) ShoreIndex.S50:
            SpacingConeSide = 0.015;
            break;
        }
      }
      else if (modelIndex == (int) ShoreIndex.S40 && stumpIndex == (int) ShoreIndex.S30)
      {
        SpacingConeSide = 0.045;
      }
      else if (modelIndex == (int) ShoreIndex.S50 && stumpIndex == (int) ShoreIndex.S30)
      {
        SpacingConeSide = 0.04;
      }
      else if (modelIndex == (int) ShoreIndex.S30 && stumpIndex == (int) ShoreIndex.S50)
      {
        SpacingConeSide = 0.030;
      }
      else if (modelIndex == (int) ShoreIndex.S50 && stumpIndex == (int) ShoreIndex.S40)
      {
        SpacingConeSide = 0.030;
      }
      else if (modelIndex == (int) ShoreIndex.S40 && stumpIndex == (int) ShoreIndex.S50)
      {
        SpacingConeSide = 0.025;
      }
    }

    /// <summary>
    /// The two handlers keep StopperRadiusUpper at or below StopperRadiusLower. When one radius
    /// pulls the other along, the second handler's condition is false, so they do not loop.
    /// </summary>
    private void OnStopperRadiusLowerChanged()
    {
      if (StopperRadiusLower < StopperRadiusUpper)
      {
        StopperRadiusUpper = StopperRadiusLower;
      }
    }

    private void OnStopperRadiusUpperChanged()
    {
      if (StopperRadiusUpper > StopperRadiusLower)
      {
        StopperRadiusLower = StopperRadiusUpper;
      }
    }

    #endregion

    #region ToothSpotModifierBase

    /// <summary>
    /// The variant is ignored; invalidating the lid cascades to the components, agent and cleaned
    /// analogue.
    /// </summary>
    public override void ClearCache(int variant)
    {
      LidCache.Invalidate();
    }

    protected RemovableBase(RemovableBase pOriginal) : base(pOriginal)
    {
      Construct();
    }

    /// <summary>
    /// The copy goes through the copy constructor, so it builds its own caches instead of sharing
    /// these.
    /// </summary>
    public override ToothSpotModifierBase Clone()
    {
      return new RemovableBase(this);
    }
    #endregion

    /// <summary>
    /// The current result stays at identity, and the analogue is placed at the jaw base pose plus
    /// this model's total pose, then subtracted with a tolerance of 1/128. Reading the cache may
    /// trigger the whole lid-to-stump build.
    /// </summary>
    public override void CombineWith(
      ref MeshHandle currentResult,
      JawBone p,
      OrderPrintCreatable order)
    {
      var cleanedAnalogue = CleanedAnalogueCache.Value;
      ErrorHandling.Require(cleanedAnalogue, "analogue");

      var pose = (p.BasePose + PoseTotal()).ToMatrix();

      currentResult = BooleanOperations.Compute(
        BooleanOperations.OPERATION_DIFFERENCE_A_MINUS_B,
        new BooleanOperations.Parameters(
          currentResult,
          Constants.IDENTITY_ARRAY,
          cleanedAnalogue,
          pose.ToDoubleArray(),
          tolerance: 1 / 128.0)
      );
    }
    #region Lazy Getters

    /// <summary>
    /// Reading ComponentsCache may build the lid and the stump. The chosen mesh is copied so the
    /// cached one is not altered. If any step fails, the cached physical geometry is returned
    /// instead. A cancellation thrown inside the try is caught by the same handler.
    /// </summary>
    private MeshGeometry3D Agent_Getter(bool isAgentAnalogue, CancellationToken cancel)
    {
      MeshHandle a, m;

      var reg = ComponentsCache.Value;

      try
      {
        a = isAgentAnalogue ? reg.Analogue : reg.Physical.At2Mesh;

        cancel.ThrowIfCancellationRequested();

        m = a.Copy();

        if (isAgentAnalogue)
        {
          try
          {
            var pos = m.GetPositionsUnsafe();

            m.DeleteVertices(
              Enumerable
                .Range(0, pos.itemCount)
                .Where(t =>
                {
                  var y = pos.Vector3At(t).Y;
                  // Keeps only vertices with -5 < Y < 15 in the local frame; everything outside
                  // that band is removed.
                  return y >= 15 || y <= -5;
                })
                .ToArray());

            // Keeps m alive until the raw positions from GetPositionsUnsafe have been used.
            GC.KeepAlive(m);
          }
          catch (Exception e)
          {
            e.DealMessageError();
          }
        }

        cancel.ThrowIfCancellationRequested();
        m.ApplyPhongBreak();
        cancel.ThrowIfCancellationRequested();

        return m.ToHelixSharpDx();
      }
      catch (Exception e)
      {
        e.DealMessageError();
      }

      return reg.Physical.Geometry;
    }

    private MeshHandle CleanedAnalogueGetter(CancellationToken cancel)
    {
      // Works on a copy, so the analogue held in ComponentsCache is not changed by the cleanup.
      var r = ComponentsCache.Value.Analogue.Copy()
        .ToCleanManifold(ManifoldDefinitions.Closed);
      return r;
    }

    private ValueOperation<MeshGeometry3D> Agent_Operation()
    {
      // Captured now, so later toggles do not affect an operation already created.
      var isAgentAnalogue = IsAgentAnalogue;
      return new(cancel => Agent_Getter(isAgentAnalogue, cancel));
    }

    private ValueOperation<MeshHandle> LidGetter()
    {
      // The scan reference and a copy of the seam are taken when the operation is created, so
      // later seam edits cannot change a cut already under way.
      var editMesh = InOrder?.EditJaw.Bones[JawBoneTypeId]?.ScanRepaired;
      var curve = new SurfaceSeam(TheSurfaceSeam);
      return new((cancel) =>
      {
        var e = editMesh!.Value;
        cancel.ThrowIfCancellationRequested();
        var r = GeometryOperationHelpers.CutAndExtractAlongSeam(
          curve, e.At2Mesh, cancel);
        return r;
      });
    }

    private ValueOperation<RemovableComponents> ComponentsGetter()
    {
      // Pose and parameters are captured now. The appended value is 0 when socket floor holes are
      // forbidden and 1 otherwise.
      var pose = PoseLocal;
      var paramsArray = AllParametersToArray();
      paramsArray = paramsArray.Append(InOrder?.TheManufacturingSettings?.AreSocketFloorHolesForbidden == true ? 0f : 1f).ToArray();

      return new((cancel) =>
      {
        var editMesh = LidCache.Value.Copy();
        // Moves the lid copy from jaw coordinates into the model's local frame, where the stump is
        // built.
        editMesh.Transform(pose.Inverse.ToMatrix().ToDoubleArray());

        cancel.ThrowIfCancellationRequested();

        try
        {
          var analogue = Stumps.CreateStump(
            editMesh,
            paramsArray);

          // With a rim height of 0, the lid is also turned into a closed manifold before being
          // wrapped.
          if (paramsArray[2].AlmostEqual(0))
          {
            editMesh = editMesh.ToCleanManifold(ManifoldDefinitions.Closed);
          }

          ErrorHandling.Require(editMesh?.OwnsValue, "editMesh defined and owned");

          return new(new(editMesh!), analogue);
        }
        catch (Exception e)
        {
          // Any failure, including a failed Require, is rethrown wrapped in
          // ExternalCreateFailedException.
          throw new ExternalCreateFailedException(e);
        }
      });
    }
    #endregion
  }
}
