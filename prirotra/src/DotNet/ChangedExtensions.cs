using System.ComponentModel;

namespace prirotra.DotNet
{
	public static class ChangedExtensions
	{
		/// <summary>"*": every property changed (handlers that rebuild on named changes only skip it).</summary>
		public static readonly PropertyChangedEventArgs ALL_PROPERTIES_CHANGED_ARGS = new("*");

		/// <summary>True for the named property and for a change of all properties ("*", null or empty name).</summary>
		public static bool Is(this PropertyChangedEventArgs e, string propertyName)
			=> string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == ALL_PROPERTIES_CHANGED_ARGS.PropertyName || e.PropertyName == propertyName;

		/// <summary>Calls the handler once as if every property had changed.</summary>
		public static void Init(this PropertyChangedEventHandler handler, object sender) => handler(sender, ALL_PROPERTIES_CHANGED_ARGS);
	}
}
