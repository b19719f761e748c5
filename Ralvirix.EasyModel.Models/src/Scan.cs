/*
 * Describes a scan file with a scan type, an override flag, an alignment pose and a legacy aligned
 * flag, each serialized under a data-contract name. The type is held in a persistent reference
 * rather than directly. Each constructor registers validation that fails while no type is set, and
 * Clone goes through the protected copy constructor.
 */
using prirotra.DotNet;
using prirotra.HelixSharpDx;
using Ralvirix.Models;
using System.Runtime.Serialization;



namespace Ralvirix.EasyModel.Models
{
  [DataContract]
  public class Scan : FileMeta
  {
    /// <summary>
    /// Type reads and writes this reference's Data. The setter raises its change notification by
    /// hand because it does not pass through SetProperty.
    /// </summary>
    [DataMember(Name = "type-ref")]
    private PersistentReference<ScanType> _TypeRef = new PersistentReference<ScanType>();

    public ScanType Type
    {
      get
      {
        return _TypeRef.Data!;
      }

      set
      {
        _TypeRef.Data = value;
        RaisePropertyChanged(nameof(Type));
      }
    }

    [DataMember(Name = "overrides")]
    private bool _Overrides = false;
    /// <summary>
    /// Only for non-JawBone scans.
    /// </summary>
    public bool Overrides
    {
      get
      {
        return _Overrides;
      }

      set
      {
        SetProperty(ref _Overrides, value);
      }
    }

    [DataMember(Name = "alignment-pose")]
    private SharpDxPose _AlignmentPose = SharpDxPose.Default;

    public SharpDxPose AlignmentPose
    {
      get
      {
        return _AlignmentPose;
      }

      set
      {
        SetProperty(ref _AlignmentPose, value);
      }
    }

    private bool _IsAligned = false;
    /// <summary>
    /// DEPRECATED (Always replace by AlignmentPose)
    /// </summary>
    [DataMember(Name = "is-aligned")]
    public bool IsAligned
    {
      get
      {
        return _IsAligned;
      }

      set
      {
        SetProperty(ref _IsAligned, value);
      }
    }

    protected override FileMeta Clone()
    {
      return new Scan(this);
    }

    /// <summary>
    /// Beyond the base data, only Type is copied here; Overrides, AlignmentPose and IsAligned keep
    /// their defaults in the clone.
    /// </summary>
    protected Scan(Scan pOrig) : base(pOrig)
    {
      Type = pOrig.Type;
      SetupValidation();
    }

    public Scan()
    {
      SetupValidation();
    }

    public Scan(string path)
    {
      Path = path;
      SetupValidation();
    }

    /// <summary>
    /// Called by every constructor so each instance, including clones, reports invalid while Type
    /// is null.
    /// </summary>
    protected void SetupValidation()
    {
      RegisterValidatableProperty(nameof(Type), () => BooleanValidation(Type != null));
    }
  } // (class Scan)
}
