using Prism.Events;

namespace Ralvirix.EasyModel.Models
{
	/// <summary>
	/// Published before the customer data is saved; subscribers add their entries to the bundle.
	/// </summary>
	public class CreateSnapshotEvent : PubSubEvent<SnapshotBundle>
	{
	}
}
