namespace prirotra.DotNet
{
	public interface INamed
	{
		string Name { get; }
	}

	/// <summary>
	/// The address under which an object is established in the persistent page table.
	/// </summary>
	public interface IProposesPersistentAdress
	{
		string ProposedPersistentAdress { get; }
	}

	public interface IHasCache
	{
		void ClearCache(int variant = 0);
	}
}
