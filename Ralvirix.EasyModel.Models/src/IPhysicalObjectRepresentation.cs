namespace Ralvirix.EasyModel.Models {
	/// <summary>
	/// internal marker interface and keep synchroneous stuff contained
	/// </summary>
	internal interface IPhysicalObjectRepresentation {
		/// <summary>
		/// The two methods carry state in opposite directions between object and source.
		/// </summary>
		void SyncFromSource();
		void SyncToSource();
		
	}
}
