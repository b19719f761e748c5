namespace prirotra.DotNet
{
	/// <summary>
	/// One shared instance of T, created on first use.
	/// </summary>
	public class SingletonBase<T> where T : new()
	{
		private static readonly System.Lazy<T> _Instance = new(() => new T());
		public static T Instance => _Instance.Value;
	}
}
