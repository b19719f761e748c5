using System;
using Ralvirix.EasyModel.Localization;

namespace Ralvirix.Models.Data
{
    /// <summary>
    /// Holds items which describe service information.
    /// </summary>
    public class ServiceInfo
    {
        /// <summary>
        /// Gets the timeout to wait for connections.
        /// </summary>
        public static readonly TimeSpan TIMEOUT = TimeSpan.FromMinutes(15);

        /// <summary>
        /// Gets the symbolic constant for the maximum connection count.
        /// </summary>
        public const int MAX_CONNECTIONS = 64;

        /// <summary>
        /// Returns a string which represents the filter for supported file formats.
        /// </summary>
        /// <param name="designedHere">If enabled, excludes the import format DICOM.</param>
        /// <returns>A string with a valid filter expession for file dialogs.</returns>
        public static string SupportedFileFormatsFilter(bool designedHere)
        {
            string withoutDicom = designedHere ? "" : ";*.dcm";
            return $"{Strings.SupportFileFormatsFilterName}|*.stl;*.ply;*.obj{withoutDicom}";
        }
    }
}
