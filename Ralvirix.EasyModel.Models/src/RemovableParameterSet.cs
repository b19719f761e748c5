/*
 * Holds a named, serializable set of parameters, chiefly the spacing values used for stumps, plus
 * custom materials added to the catalogue print materials. The Value methods choose a value for
 * given materials: a model material with known id -1 supplies its own values, id 3 uses
 * ConeSideMaterialRed for the side, and otherwise the ConeSide table or StumpUpper applies. Every
 * constructor subscribes to CustomMaterials, so any change raises AvailableMaterials, which in
 * turn raises AvailableMaterialsForStumps through OnPropertyChanged. Read-only sets come from the
 * full constructor, and Copy produces an editable set with a new id.
 */
using prirotra.DotNet;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using Ralvirix.EasyModel.Models.Data;
using System;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;

#nullable enable

namespace Ralvirix.EasyModel.Models
{
  [DataContract]
  [SuppressMessage("Design", "CA1001:Types that own disposable fields should be disposable", Justification = "Might be a real issue, but not concerned at the moment.")]
  public class RemovableParameterSet : ModelBase, INamed, IHasId<string>
  {
    /// <summary>
    /// Parameter sets whose id starts with "ralvirix" get forced values in
    /// ConsiderPreferencesCommon.
    /// </summary>
    public bool IsForRalvirix => Id.StartsWith("ralvirix");

    [DataMember(Name = "default-xsnap-joint-scale-percent")]
    private double _DefaultXsnapJointScalePercent = 100;
    public double DefaultXsnapJointScalePercent { get => _DefaultXsnapJointScalePercent; set => SetProperty(ref _DefaultXsnapJointScalePercent, value); }

    [DataMember(Name = "defaultOrthodontiaLinkageScalePercent")]
    private double _DefaultOrthodontiaLinkageScalePercent = 100;
    public double DefaultOrthodontiaLinkageScalePercent { get => _DefaultOrthodontiaLinkageScalePercent; set => SetProperty(ref _DefaultOrthodontiaLinkageScalePercent, value); }

    [DataMember(Name = "has-abflussloecher")]
    private bool _HasAbflussloecher = false;
    /// <summary>
    /// Deprecacated.
    /// </summary>
    public bool HasAbflussloecher { get => _HasAbflussloecher; set => SetProperty(ref _HasAbflussloecher, value); }

    private bool _DoAttachId = true;
    [DataMember(Name = "do-attach-id")]
    public bool DoAttachId { get => _DoAttachId; set => SetProperty(ref _DoAttachId, value); }

    [DataMember(Name = "custom-materials")]
    public ObservableCollection<Material> CustomMaterials { get; } = new ObservableCollection<Material>();

    [DataMember(Name = "cone-side-material-red")]
    private double _ConeSideMaterialRed = 0.025;
    public double ConeSideMaterialRed { get => _ConeSideMaterialRed; set => SetProperty(ref _ConeSideMaterialRed, value); }

    public IEnumerable<Material> AvailableMaterials
    {
      get
      {
        // Catalogue materials are yielded first, then custom ones. The sequence is lazy, so it
        // reflects both collections at the moment it is enumerated.
        foreach (var m in Catalogue.PrintMaterials)
          yield return m;
        foreach (var cm in CustomMaterials)
          yield return cm;
      }
    } // (AvailableMaterials)


    /// <summary>
    /// Excludes known id 3, the same id that ValueSpacingSide handles through ConeSideMaterialRed.
    /// </summary>
    public IEnumerable<Material> AvailableMaterialsForStumps => AvailableMaterials.Where(t => t.KnownId != 3);

    private double _StumpUpper = 0.1;
    [DataMember(Name = "stump-upper")]
    public double StumpUpper { get => _StumpUpper; set => SetProperty(ref _StumpUpper, value); }


    /// <summary>
    /// Actually, only the information stored in ConeSide is required.
    /// This is obviously an approach to enabled multiple parameter instances
    /// depending on several options.
    /// </summary>
    [DataMember(Name = "cone-side")]
    public MaterialDependentParameterTable ConeSide { get; protected set; } = new MaterialDependentParameterTable();

    /// <summary>
    /// A new 32-character hex GUID unless the full constructor or loaded data sets it.
    /// </summary>
    [DataMember(Name = "id")]
    public string Id { get; protected set; } = Guid.NewGuid().ToString("N");

    [DataMember(Name = "name")]
    private string _Name = "";
    public string Name { get => _Name; set => SetProperty(ref _Name, value); }

    [DataMember(Name = "is-read-only")]
    public bool IsReadOnly { get; protected set; } = false;

    /// <summary>
    /// Copies only StumpUpper, ConeSideMaterialRed, the ConeSide values and DoAttachId. Name, Id,
    /// IsReadOnly, CustomMaterials and the scale percents keep their defaults, so the copy has a
    /// new id and is editable.
    /// </summary>
    public RemovableParameterSet(RemovableParameterSet original)
    {
      StumpUpper = original.StumpUpper;
      ConeSideMaterialRed = original.ConeSideMaterialRed;
      // The default table already holds nine zeros; clearing it first keeps the count at nine
      // after AddRange rather than eighteen.
      ConeSide.Values.Clear();
      ConeSide.Values.AddRange(original.ConeSide.Values);
      DoAttachId = original.DoAttachId;
      CustomMaterials.Subscribe(CustomMaterialsChanged);
    }

    /// <summary>
    /// Chains the notification so bindings to the stump-only list refresh whenever the full list
    /// changes.
    /// </summary>
    protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
    {
      base.OnPropertyChanged(args);
      if (args.PropertyName == nameof(AvailableMaterials))
        RaisePropertyChanged(nameof(AvailableMaterialsForStumps));
    }

    private void CustomMaterialsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      RaisePropertyChanged(nameof(AvailableMaterials));
    }

    public RemovableParameterSet()
    {
      CustomMaterials.Subscribe(CustomMaterialsChanged);
    }

    /// <summary>
    /// Only the first value of stump_Upper is used. The ConeSide table is shared by reference
    /// rather than copied, and sets built here are marked read-only.
    /// </summary>
    public RemovableParameterSet(string id,
                                 string name,
                                 MaterialDependentParameterTable stump_Upper,
                                 MaterialDependentParameterTable stump_ConeSide,
                                 double coneSideMaterialRed)
    {
      Name = name;
      StumpUpper = stump_Upper.Values[0];
      ConeSide = stump_ConeSide;
      ConeSideMaterialRed = coneSideMaterialRed;
      Id = id;
      IsReadOnly = true;
      CustomMaterials.Subscribe(CustomMaterialsChanged);
    }


    public virtual RemovableParameterSet Copy()
    {
      return new RemovableParameterSet(this);
    }


    /// <summary>
    /// A null materials or model material falls through to StumpUpper, because the null-conditional
    /// yields null and null == -1 is false.
    /// </summary>
    public double ValueSpacingUpper(IHasDentalModelMaterials? materials)
    {
      if (materials?.MaterialModel?.KnownId == -1)
        return materials.MaterialModel.SpacingUpper;
      return StumpUpper;
    } // (ValueSpacingUpper)


    /// <summary>
    /// With id -1 the material's own side spacing wins, and id 3 uses ConeSideMaterialRed. Any
    /// other case looks up the ConeSide table; when materials is null, that lookup catches the
    /// failure and returns its model 0, stump 1 entry.
    /// </summary>
    public double ValueSpacingSide(IHasDentalModelMaterials? materials)
    {
      if (materials?.MaterialModel?.KnownId == -1)
        return materials.MaterialModel.SpacingSide;
      else if (materials?.MaterialModel?.KnownId == 3)
        return ConeSideMaterialRed;
      return ConeSide.Value(materials!);
    } // (ValueSpacingSide)


    /// <summary>
    /// Only materials with known id -1 can turn eyelet support off; every other case, including
    /// null, returns true.
    /// </summary>
    public bool ValueIsSupportingEyelet(IHasDentalModelMaterials? materials)
    {
      if (materials?.MaterialModel?.KnownId == -1)
        return materials.MaterialModel.IsSupportingEyelet;
      return true;
    } // (ValueIsSupportingEyelet)
  } // (class RemovableParameterSet)
}
