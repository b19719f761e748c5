/*
 * Base for objects that hold teeth, with flags derived from counts of active tooth-spot modifiers
 * and gingivas that subclasses supply. When IsEnabled is false, the active modifier list is empty
 * and the gingiva count is zero, so every flag and job choice treats a disabled holder as
 * unmodified. DeterminePrintJob picks a job name from the duplicate, overridden and first flags,
 * the implant count and the full switch. JobDesign picks by the total active modifier count, and a
 * jaw bone type change renames the holder to the maxilla or mandible text.
 */
using Ralvirix.Environment.Models;
using Ralvirix.Models.Data;
using System.Collections.Generic;
using System.Linq;



namespace Ralvirix.EasyModel.Models
{
  public abstract class TeethHolderBase : PhysicalObjectBase
  {
    public abstract int _CountGingivas();

    public abstract IEnumerable<T> _Modifiers<T>() where T : ToothSpotModifierBase;

    private bool _IsEnabled;
    public bool IsEnabled { get => _IsEnabled; set => SetProperty(ref _IsEnabled, value, OnIsEnabledChanged); }


    protected virtual void OnIsEnabledChanged() { }


    public int StumpOrNeighbouringCount
    {
      get
      {
        return ActiveModifierCount<Stump>() + ActiveModifierCount<Neighbouring>();
      }
    }


    public bool IsTeethModified
    {
      get
      {
        return ActiveModifierCount<Implant>() > 0 ||
               StumpOrNeighbouringCount > 0;
      }
    } // (IsTeethModified)


    public bool IsGingivaModified
    {
      get
      {
        return GingivaCount() > 0;
      }
    } // (IsGingivaModified)


    public bool IsFirst = false;
    public bool IsDuplicate = false;
    public bool IsOverridden = false;


    /// <summary>
    /// Duplicates are decided first. Otherwise an unmodified holder gets s0 if it is first and s1
    /// if not, while a modified holder gets s2 when it has an implant and s0 otherwise. For
    /// example, a non-duplicate holder with one implant and full true yields "200 203".
    /// </summary>
    public static Job DeterminePrintJob(TeethHolderBase p, bool full)
    {
      if (p.IsDuplicate) {
        var j = p.IsOverridden
                ? (full ? "200 221" : "200 220")
                : (full ? "200 211" : "200 210");
        return new Job() { Name = j };
      }

      var s0 = full ? "200 002" : "200 000";
      var s1 = full ? "200 208" : "200 205";
      var s2 = full ? "200 203" : "200 201";

      if (p.IsTeethModified == false) {
        if (p.IsFirst)
          return new Job() { Name = s0 };
        else
          return new Job() { Name = s1 };
      }



      if (p.ActiveModifierCount<Implant>() >= 1)
        return new Job() { Name = s2 };
      else
        return new Job() { Name = s0 };
    } // (DeterminePrintJob)


    public Job JobDesign
    {
      get
      {
        // More than four active modifiers of any kind, for example five, selects the larger design
        // job.
        if (ActiveModifierCount<ToothSpotModifierBase>() > 4)
          return new Job() { Name = "200 250" };
        return new Job() { Name = "200 200" };
      }
    } // (JobDesign)


    protected override void JawBoneTypeIdChanged(int arg1, int arg2)
    {
      base.JawBoneTypeIdChanged(arg1, arg2);
      // Any other id, such as none, leaves the name unchanged.
      switch (arg2) {
        case Catalogue.JawBoneTypeId_Maxilla:
          Name = CatalogueTexts.ScanType_Maxilla;
          break;
        case Catalogue.JawBoneTypeId_Mandible:
          Name = CatalogueTexts.ScanType_Mandible;
          break;
      }
    }


    /// <summary>
    /// Subclasses supply the full list through _Modifiers; this gate is what lets IsEnabled turn
    /// every count off.
    /// </summary>
    public IEnumerable<T> ActiveModifiers<T>() where T : ToothSpotModifierBase
    {
      if (!IsEnabled)
        return System.Linq.Enumerable.Empty<T>();
      return _Modifiers<T>();
    } // (ActiveModifiers)


    [System.Obsolete]
    public int ActiveModifierCount<ModifierType>() where ModifierType : ToothSpotModifierBase => ActiveModifiers<ModifierType>().Count();


    public int GingivaCount()
    {
      if (!IsEnabled) 
        return 0;
      return _CountGingivas();
    } // (GingivaCount)
  } // (class TeethHolderBase)
}
