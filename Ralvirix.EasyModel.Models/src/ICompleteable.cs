/*
 * Exposes a completion flag that callers can both read and set.
 */
namespace Ralvirix.EasyModel.Models {
	public interface  ICompleteable {
		public bool IsComplete { get; set; }
	}
}
