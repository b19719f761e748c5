using System.ComponentModel;

namespace prirotra.DotNet
{
	public static class PropertyChangedSubscriptionExtensions
	{
		/// <summary>
		/// Moves the handler from the old object to the new one; either may be null.
		/// </summary>
		public static void SubscribeItemPropertyChanged(this INotifyPropertyChanged old, INotifyPropertyChanged current, PropertyChangedEventHandler handler)
		{
			if (old != null)
				old.PropertyChanged -= handler;
			if (current != null)
				current.PropertyChanged += handler;
		}
	}
}
