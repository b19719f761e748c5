namespace Ralvirix.Models
{
    /// <summary>
    /// Describes basic values.
    /// </summary>
    public static class Values
    {
        /// <summary>
        /// The symbolic constant for the default parameter set.
        /// </summary>
        public const string PARAMETER_SET_ID_RALVIRIX_DEFAULT = "ralvirix";

        /// <summary>
        /// The symbolic constant for parameter set ID prefix.
        /// </summary>
        public const string PARAMETER_SET_ID_RALVIRIX_PREFIX = "ralvirix";

        /// <summary>
        /// The symbolic constant for austria parameter set.
        /// </summary>
        public const string PARAMETER_SET_ID_RALVIRIX_AUSTRIA = "ralvirix-au";

        /// <summary>
        /// The code for the printing center in germany.
        /// </summary>
        public const string PRINTING_CENTER_GERMANY_DEFAULT = "0";

        /// <summary>
        /// The code for the printing center in austria.
        /// </summary>
        public const string PRINTING_CENTER_AUSTRIA = "1";
    }
}
