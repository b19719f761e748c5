using System;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Ralvirix.Models.Exocad
{
    /// <summary>
    /// Represents exocads minimal DTO "scaninfo.xml".
    /// </summary>
    [XmlRoot]
    public class ScanInfo
    {
        /// <summary>
        /// Gets or sets the matrix to use for the scan data files.
        /// </summary>
        [XmlElement]
        public Matrix? MatrixToScanDataFiles = Matrix.Default;

        /// <summary>
        /// Gets or sets the collection of scan teeth.
        /// </summary>
        [XmlArray, XmlArrayItem(Type = typeof(ScanTooth))]
        public ScanTooth[] Teeth;
    }
}
