using Ralvirix.Environment.Models;
using System.Runtime.Serialization;



namespace Ralvirix.EasyModel.Models
{
  [DataContract]
  public class ScanType : NamedBase, prirotra.DotNet.IProposesPersistentAdress
  {
    /// <summary>
    /// Not a data member; it is set in code, not loaded from files.
    /// </summary>
    public string ProposedPersistentAdress { get; set; }
    /// <summary>
    /// The default puts no limit on the count per order.
    /// </summary>
    public int MaxCountPerOrder { get; set; } = int.MaxValue;
    public string MaxCountExceededError { get; set; } = "*";
    /// <summary>
    /// If non-null, sets PhysicalObject.Name when loaded.
    /// </summary>
    public string ObjectName { get; set; } = null;
    /// <summary>
    /// Could eventually replace the need for
    /// (IsMaxilla || IsMandible), because StumpLayers may be
    /// inactive for another reason than "is Gingiva".
    /// </summary>
    [DataMember(Name = "is-gingiva")]
    public bool IsGingiva { get; set; } = false;
    /// <summary>
    /// OBSOLETE
    /// </summary>
    [System.Obsolete]
    [DataMember(Name = "is-maxilla")]
    public bool IsMaxilla { get; set; } = false;
    /// <summary>
    /// OBSOLETE
    /// </summary>
    [System.Obsolete]
    [DataMember(Name = "is-mandible")]
    public bool IsMandible { get; set; } = false;
    /// <summary>
    /// Serialized under the alignment-reference name although the property is called IsOcclusion;
    /// renaming the key breaks loading of stored data.
    /// </summary>
    [DataMember(Name = "is-alignment-reference")]
    public bool IsOcclusion { get; set; } = false;
    /// <summary>
    /// Non-jawbone objects with abutments currently without GUI feature:
    /// Xsnaps and scans of ...
    /// </summary>
    [DataMember(Name = "has-abutments")]
    public bool HasAbutments { get; set; } = false;
    /// <summary>
    /// IsRemoveable and JawBoneTypeId are not serialized either, so they must be set in code after
    /// loading.
    /// </summary>
    public bool IsRemoveable { get; set; } = false;
    public int JawBoneTypeId { get; set; } = Catalogue.JawBoneTypeId_None;

    /// <summary>
    /// Is a JawBone (either Maxilla or Mandible).
    /// 
    /// Currently unused.
    /// </summary>
    public bool IsJawBone { get; set; } = false;

    public ScanType()
    {
    }

  } // (class ScanType)
} // (namespace)
