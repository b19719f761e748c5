/*
 * Exposes two read-only materials, one for the model and one for stumps.
 */
namespace Ralvirix.EasyModel.Models {

public interface IHasDentalModelMaterials {
	public Material MaterialModel { get; }
	public Material MaterialStump { get; }

}
}
