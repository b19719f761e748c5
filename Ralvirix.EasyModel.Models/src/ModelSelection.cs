using Ralvirix.Environment.Models;

namespace Ralvirix.EasyModel.Models
{
	/// <summary>
	/// Which jaws an extra piece (model duplicate, model plate) is wanted for.
	/// </summary>
	public class ModelSelection : NamedBase, prirotra.DotNet.IProposesPersistentAdress
	{
		public string ProposedPersistentAdress { get; init; }
		public bool HasMaxilla { get; init; }
		public bool HasMandible { get; init; }
	}
}
