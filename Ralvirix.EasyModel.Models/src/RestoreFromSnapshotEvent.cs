using Prism.Events;

namespace Ralvirix.EasyModel.Models
{
	/// <summary>
	/// Published after login with the saved bundle, or null when there is none.
	/// </summary>
	public class RestoreFromSnapshotEvent : PubSubEvent<SnapshotBundle>
	{
	}
}
