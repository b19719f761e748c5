using Ralvirix.Environment.Models;

namespace Ralvirix.EasyModel.Models
{
	/// <summary>
	/// Who designs and who prints an order. Catalogue entry, referenced by its address.
	/// </summary>
	public class OrderType : NamedBase, prirotra.DotNet.IProposesPersistentAdress
	{
		/// <summary>
		/// Compared case-insensitively with the --orderType argument.
		/// </summary>
		public string Id { get; init; }
		public string ProposedPersistentAdress => "order-type-" + Id;
		public string Description { get; init; }
		/// <summary>
		/// The design is not left to the staff: it comes with the files or is made here.
		/// </summary>
		public bool IsDesigned { get; init; }
		public bool IsDesignedHere { get; init; }
		/// <summary>
		/// The customer prints the output on an own printer.
		/// </summary>
		public bool IsPrintedHere { get; init; }
		/// <summary>
		/// Licence the type needs (WupiCached), -1 for none.
		/// </summary>
		public int LicenseId { get; init; } = -1;
		/// <summary>
		/// Offline only types printed here can be completed; licensed types need their licence.
		/// </summary>
		public bool IsAvailable => (Catalogue.IsOnline || IsPrintedHere) && (LicenseId < 0 || WupiCached.CheckLicense(LicenseId));
	}
}
