using System;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Ralvirix.Models.Exocad
{
    /// <summary>
    /// Represents part of exocads minimal DTO "scaninfo.xml".
    /// </summary>
    public class ScanTooth
    {
        /// <summary>
        /// Gets or sets the number for this tooth.
        /// </summary>
        [XmlElement]
        public string Number;

        /// <summary>
        /// Gets or sets the matrix to use for this tooth.
        /// </summary>
        [XmlElement]
        public Matrix? MatrixImplantGeometry = Matrix.Default;

        /// <summary>
        /// Gets or sets the a set of vectors which describe this preparation margin.
        /// </summary>
        [XmlArray, XmlArrayItem(Type = typeof(Vec3))]
        public Vec3[] PreparationMargin;

        /// <summary>
        /// Gets or sets the filename which contains the scan model of this tooth.
        /// </summary>
        [XmlElement]
        public string ToothScanFileName;
    }
}
