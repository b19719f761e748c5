/*
 * Lets an object be handed a settable command processor for its scope.
 */
using prirotra.DotNet;

namespace Ralvirix.EasyModel.Models {
	public interface IWantCommandProcessor {
		public CommandProcessor ScopeCommandProcessor { get; set; }
	}
}
