using System;

namespace prirotra.DotNet
{
	public static class NotableExtensions
	{
		/// <summary>
		/// Applies the action to the object and returns the object, so that a call chain can go on.
		/// </summary>
		public static T Notable<T>(this T item, Action<T> action)
		{
			action(item);
			return item;
		}
	}
}
