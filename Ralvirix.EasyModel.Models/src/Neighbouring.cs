using System.Runtime.Serialization;
using Ralvirix.Models.Data;

namespace Ralvirix.EasyModel.Models {
  /// <summary>
  /// A neighbouring tooth made removable like a stump, from its own seam; counted together with
  /// the stumps.
  /// </summary>
  [DataContract]
  public class Neighbouring : RemovableBase {
    public Neighbouring() {
      Name = CatalogueTexts.ToothSpotModifier_Neighbouring;
    }

    protected Neighbouring(Neighbouring original) : base(original) { }

    public override ToothSpotModifierBase Clone() => new Neighbouring(this);
  }
}
