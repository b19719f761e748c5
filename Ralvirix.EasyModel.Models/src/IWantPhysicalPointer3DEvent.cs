/*
 * Callback contract for objects that handle physical 3D pointer events.
 */
namespace Ralvirix.EasyModel.Models {
	public interface IWantPhysicalPointer3DEvent {
		
		void OnPhysicalPointer3DEvent(PhysicalPointer3DEventArgs pArgs);
		
	}
}
