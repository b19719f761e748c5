using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace prirotra.DotNet
{
	public static class CollectionChangedExtensions
	{
		/// <summary>
		/// Calls onOld for each removed item and onNew for each added item of type T (a replace
		/// gives both); other items are skipped.
		/// </summary>
		public static void ForEachOldNew<T>(this NotifyCollectionChangedEventArgs e, Action<T> onOld, Action<T> onNew)
		{
			foreach (var item in e.OldItems?.OfType<T>() ?? Enumerable.Empty<T>())
				onOld(item);
			foreach (var item in e.NewItems?.OfType<T>() ?? Enumerable.Empty<T>())
				onNew(item);
		}

		/// <summary>
		/// Keeps the handler on the PropertyChanged of the collection's items: detached from
		/// removed items, attached to added ones.
		/// </summary>
		public static void SubscribeItemPropertyChanged(this NotifyCollectionChangedEventArgs e, PropertyChangedEventHandler handler)
			=> e.ForEachOldNew<INotifyPropertyChanged>(t => t.PropertyChanged -= handler, t => t.PropertyChanged += handler);

		public static void Subscribe(this INotifyCollectionChanged source, NotifyCollectionChangedEventHandler handler)
			=> source.CollectionChanged += handler;

		/// <summary>
		/// Removes the items one by one from the end, so that listeners get each removed item
		/// (a plain Clear reports none).
		/// </summary>
		public static void ClearNotifyingSingle<T>(this ObservableCollection<T> collection)
		{
			while (collection.Count > 0)
				collection.RemoveAt(collection.Count - 1);
		}

		public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
		{
			foreach (var item in items.ToArray())
				collection.Add(item);
		}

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
