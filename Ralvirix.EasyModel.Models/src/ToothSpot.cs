/*
 * A named tooth position that can carry one modifier and a gingiva-cut flag. Its jaw bone type is
 * derived from the first character of the name rather than stored.
 */
using prirotra.DotNet;
using Ralvirix.Environment.Models;
using System.Runtime.Serialization;

#nullable enable


namespace Ralvirix.EasyModel.Models
{
  [DataContract]
  public class ToothSpot : NamedBase
  {
    private bool _CutGingiva;
    /// <summary>
    /// Auto-remove the gingiva.
    /// </summary>
    [DataMember(Name = "gingiva-cut")]
    public bool CutGingiva { get => _CutGingiva; set => SetProperty(ref _CutGingiva, value); }

    private ToothSpotModifierBase? _Modifier;
    [DataMember(Name = "modifier")]
    public ToothSpotModifierBase? Modifier { get => _Modifier; set => SetProperty(ref _Modifier, value); }

    /// <summary>
    /// Runtime-only.
    /// Not serialized.
    /// -1 = invalid
    /// 0 = Maxilla
    /// 1 = Mandible
    /// </summary>
    public int JawBoneTypeId
    {
      get
      {
        // An empty name gives none. A name starting with '1' or '2' gives maxilla, and any other
        // first character, including a non-digit, gives mandible; for example "36" maps to
        // mandible.
        if (string.IsNullOrEmpty(Name))
          return Catalogue.JawBoneTypeId_None;
        if (Name[0] == '1' || Name[0] == '2')
          return Catalogue.JawBoneTypeId_Maxilla;
        else
          return Catalogue.JawBoneTypeId_Mandible;
      }
    } // (JawBoneTypeId)

  } // (ToothSpot)
}
