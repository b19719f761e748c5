using System.ComponentModel;

namespace prirotra.DotNet
{
	public static class ChangedExtensions
	{
		/// <summary>An empty property name: every property changed.</summary>
		public static readonly PropertyChangedEventArgs ALL_PROPERTIES_CHANGED_ARGS = new(string.Empty);

		/// <summary>True for the named property and for a change of all properties (null or empty name).</summary>
		public static bool Is(this PropertyChangedEventArgs e, string propertyName)
			=> string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == propertyName;

		/// <summary>Calls the handler once as if every property had changed.</summary>
		public static void Init(this PropertyChangedEventHandler handler, object sender) => handler(sender, ALL_PROPERTIES_CHANGED_ARGS);
	}
}
