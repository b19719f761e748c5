using Ralvirix.Environment.Models;

namespace Ralvirix.EasyModel.Models
{
	/// <summary>
	/// Shape of the printed model: full arch or quadrant, with or without removable parts.
	/// </summary>
	public class ModelShape : NamedBase, prirotra.DotNet.IProposesPersistentAdress
	{
		public string ProposedPersistentAdress { get; init; }
		public bool IsQuadrant { get; init; }
		public bool IsOrthodontist { get; init; }
		/// <summary>
		/// The dental notation (stumps, implants) belongs to the order.
		/// </summary>
		public bool RequiresModifiers { get; init; }
	}
}
