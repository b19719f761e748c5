using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Numerics;
using System.Runtime.Serialization;
using prirotra.DotNet;
using prirotra.HelixSharpDx;

namespace Ralvirix.EasyModel.Models
{
  /// <summary>
  /// Represents one jaw with two bones, upper side and lower side, and one pose for both of them
  /// </summary>
  [DataContract]
  public class Jaw : ModelBase, SharpDxIinPoseHierarchy, IAffectedByPreferences
  {

    /// <summary>
    /// Gets whether gingiva of one of the contained bones was modified or not
    /// </summary>
    public bool IsGingivaModified => Bones.Any(t => t.IsGingivaModified);

    /// <summary>
    /// Actual limits of occlusion plane rotation
    /// </summary>
    public Vector2 OcclusionPlaneLimits => new Vector2(Bones[1].ScanCenterTotal.Y, Bones[0].ScanCenterTotal.Y);

    /// <summary>
    /// Gets or sets what bones belongs to the jaw.
    /// </summary>
    /// <value>What bones belongs to the jaw.</value>
    [DataMember(Name = "bones")]
    public List<JawBone> Bones { get; set; } = new List<JawBone>();

    /// <summary>
    /// Gets a list of all attached modifier.
    /// </summary>
    /// <value>The modifier.</value>
    public ObservableCollection<ToothSpotModifierBase> ToothSpotModifier => _Modifier;

    /// <summary>
    /// Considers the user preferences.
    /// </summary>
    /// <param name="pSource">The used preferences.</param>
    /// <param name="pBestParameterSet">The best fitting parameter set.</param>
    public void ConsiderPreferences(Preferences pSource, RemovableParameterSet pBestParameterSet)
    {
      foreach(ToothSpotModifierBase t in ToothSpotModifier)
        if(t is IAffectedByPreferences af)
          af.ConsiderPreferences(pSource, pBestParameterSet);

      // Modifiers are updated on every call, but the socket heights are applied only once per jaw.
      // The flag is serialized, so a restored jaw keeps the heights it was saved with.
      if (_PreferencesConsidered)
        return;

      // Index 0 and 1 select the bone and also the matching entry of the preference arrays, which
      // therefore need at least two elements.
      for(int c = 0; c < 2; c++)
        Bones[c].SocketHeight = Bones[c].IsOrtho ? pSource.LastOrthoSocketHeights[c] : pSource.LastSocketHeights[c];

      _PreferencesConsidered = true;
    }

    [DataMember(Name = "modifier")]
    private ObservableCollection<ToothSpotModifierBase> _Modifier = new ObservableCollection<ToothSpotModifierBase>();

    [DataMember(Name = "preferencesConsidered")]
    protected bool _PreferencesConsidered;

    /// <summary>
    /// Adds the tooth spot modifier.
    /// </summary>
    /// <param name="pmodifier">The modifier.</param>
    /// <param name="pWhere">The p where.</param>
    public  void AddToothSpotModifier(ToothSpotModifierBase pmodifier, ToothSpot pWhere)
    {
      // Spot and modifier reference each other, so both sides are set together.
      pWhere.Modifier = pmodifier;
      pmodifier.Spot = pWhere;
      // The modifier is posed relative to the bone selected by its JawBoneTypeId, which must be 0
      // or 1.
      pmodifier.PoseParent = Bones[pmodifier.JawBoneTypeId];
      _Modifier.Add(pmodifier);
    }

    /// <summary>
    /// Removes the tooth spot modifier.
    /// </summary>
    /// <param name="pmodifier">The modifier.</param>
    /// <param name="pWhere">The p where.</param>
    public void RemoveToothSpotModifier(ToothSpotModifierBase pmodifier, ToothSpot pWhere)
    {
      // The spot is cleared even when the modifier is null, so the call also resets a spot whose
      // modifier is unknown.
      pWhere.Modifier = null;
      if (pmodifier != null)
      {
        pmodifier.PoseParent = null;
        pmodifier.Spot = null;
        _Modifier.Remove(pmodifier);
      }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Jaw"/> class.
    /// </summary>
    public Jaw()
    {
      // The jaw always holds exactly two bones with ids 0 and 1.
      for(int c = 0; c < 2; c++)
        Bones.Add(new JawBone(c));

      InitBones();
    }

    protected void InitBones()
    {
      for(int c = 0; c < 2; c++)
      {
        Bones[c].JawBoneTypeId = c;
        Bones[c].PoseParent = this;
      }
    }

    /// <summary>
    /// Gets the tooth spot enumerator for all spots.
    /// </summary>
    /// <value>The tooth spot enumerator for all spots.</value>
    public IEnumerable<ToothSpot> ToothSpots
    {
      get
      {
        foreach (Quadrant t in Quadrants)
          foreach (ToothSpot ts in t.ToothSpots)
            yield return ts;
      }
    }

    /// <summary>
    /// Gets the quadrants enumerator for all quadrants.
    /// </summary>
    /// <value>The quadrants enumerator for all quadrants.</value>
    public IEnumerable<Quadrant> Quadrants
    {
      get
      {
        foreach (JawBone t in Bones)
          foreach (Quadrant tq in t.Quadrants)
            yield return tq;
      }
    }

    private SharpDxPose _PoseLocal = SharpDxPose.Default;
    [DataMember(Name = "pose-local")]
    public SharpDxPose PoseLocal
    {
      get { return _PoseLocal; }
      set
      {
        this.SetProperty(ref _PoseLocal, value, PoseLocalChanged);
      }
    }

    public SharpDxIinPoseHierarchy PoseParent { get; set; }

    [DataMember(Name = "is-pose-set")]
    private bool _IsPoseSet = false;

    public bool IsPoseSet
    {
      get => _IsPoseSet;
      set => this.SetProperty(ref _IsPoseSet, value);
    }

    /// <summary>
    /// A new jaw pose makes the cached data of both bones stale.
    /// </summary>
    private void PoseLocalChanged(SharpDxPose arg1, SharpDxPose arg2)
    {
      foreach (var t in Bones)
      {
        t.ClearCache(1);
      }
    }

    [OnDeserialized]
    private void Jaw_OnDeserialized(StreamingContext pContext)
    {
      // Keeps only the last two bones, which drops any extra entries left in the list before the
      // deserialized ones were appended. With exactly two entries this keeps both. Fewer than two
      // throws.
      Bones = Bones.GetRange(Bones.Count - 2, 2);

      // Type ids and the pose parent of each bone are restored here so that both bones follow this
      // jaw's pose again.
      InitBones();
      // The modifiers are posed on their bones again, as AddToothSpotModifier does.
      foreach (var t in _Modifier.Where(t => t.JawBoneTypeId >= 0))
        t.PoseParent = Bones[t.JawBoneTypeId];
    }
  }
}
