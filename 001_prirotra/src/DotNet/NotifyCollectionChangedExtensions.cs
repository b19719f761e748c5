using System.Collections.Specialized;

namespace prirotra.DotNet
{
	public static class NotifyCollectionChangedExtensions
	{
		/// <summary>Moves the handler from the old collection to the new one; either may be null.</summary>
		public static void SubscribeCollectionChanged(this INotifyCollectionChanged old, INotifyCollectionChanged current, NotifyCollectionChangedEventHandler handler)
		{
			if (old != null)
				old.CollectionChanged -= handler;
			if (current != null)
				current.CollectionChanged += handler;
		}
	}
}
