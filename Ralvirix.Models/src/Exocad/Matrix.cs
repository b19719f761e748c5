using System.Numerics;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Ralvirix.Models.Exocad
{
    /// <summary>
    /// Represents a 4x4 matrix.
    /// </summary>
    public struct Matrix
    {
        /// <summary>
        /// Gets a default matrix like <see cref="Matrix4x4.Identity"/>.
        /// </summary>
        public static readonly Matrix Default = new Matrix
        {
            _00 = 1,
            _11 = 1,
            _22 = 1,
            _33 = 1
        };

        /// <summary>
        /// Names give row then column, so _01 is row 0, column 1 and lands in Matrix4x4.M12.
        /// </summary>
        [XmlElement]
        public double _00;
        [XmlElement]
        public double _01;
        [XmlElement]
        public double _02;
        [XmlElement]
        public double _03;

        [XmlElement]
        public double _10;
        [XmlElement]
        public double _11;
        [XmlElement]
        public double _12;
        [XmlElement]
        public double _13;

        [XmlElement]
        public double _20;
        [XmlElement]
        public double _21;
        [XmlElement]
        public double _22;
        [XmlElement]
        public double _23;

        [XmlElement]
        public double _30;
        [XmlElement]
        public double _31;
        [XmlElement]
        public double _32;
        [XmlElement]
        public double _33;

        /// <summary>
        /// Converts this instance to a <see cref="Matrix4x4"/> instance.
        /// </summary>
        public Matrix4x4 ToDotNet()
        {
            // Arguments keep row-major order; each float cast keeps only about seven significant
            // digits.
            return new Matrix4x4((float) _00, (float) _01, (float) _02, (float) _03,
                (float) _10, (float) _11, (float) _12, (float) _13,
                (float) _20, (float) _21, (float) _22, (float) _23,
                (float) _30, (float) _31, (float) _32, (float) _33);
        }
    }
}
