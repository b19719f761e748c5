using Ralvirix.Environment.Models;

namespace Ralvirix.EasyModel.Models
{
	/// <summary>
	/// Kind of printer the customer prints on; stored by Id.
	/// </summary>
	public class PrinterCategory : NamedBase
	{
		public int Id { get; init; }
		public FillMethod PreferredFillMethod { get; init; }
	}
}
