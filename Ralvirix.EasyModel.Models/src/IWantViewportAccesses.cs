/*
 * Lets an object be given, and replace, an array of viewport accesses.
 */
using Ralvirix.Environment;

namespace Ralvirix.EasyModel.Models {
	public interface IWantViewportAccesses {
		public  IViewportAccess[] ViewportAccesses { get; set; }
		
	}
}
