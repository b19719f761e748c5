namespace Ralvirix.EasyModel.Models {
	public enum eJawBonePart {

		/// <summary>
		/// Member order sets the numeric values, so reordering changes stored numbers.
		/// </summary>
		SCAN,BASE,BASE_ANALOGUE_DIFFERENCE
	}
}
