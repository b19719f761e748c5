using System.Numerics;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Ralvirix.Models.Exocad
{
    /// <summary>
    /// Represents a three dimensional vector. The dot-net like functions are hardcoded
    /// because of the xml-serializable struct rule. 
    /// </summary>
    public struct Vec3
    {
        [XmlElement]
        public double x;
        [XmlElement]
        public double y;
        [XmlElement]
        public double z;

        /// <summary>
        /// Converts this instance to a <see cref="Vector3"/> instance.
        /// </summary>
        public Vector3 ToDotNet()
        {
            return new Vector3((float) x, (float) y, (float) z);
        }
    }
}
