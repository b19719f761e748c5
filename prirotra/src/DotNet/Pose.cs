/*
 * Represents a rigid transform as a position plus a rotation quaternion, serialized by data
 * contract under the names position and rotation. Poses compose with +, take relative offsets with
 * -, invert through Inverse, and convert to and from Matrix4x4 or seven-float arrays. For any
 * poses a and b, a + (b - a) gives b and a + a.Inverse gives the identity, up to rounding.
 */
using System;
using System.Numerics;
using System.Runtime.Serialization;

namespace prirotra.DotNet
{
    [DataContract]
    public struct Pose
    {
        [DataMember(Name = "position")]
        public Vector3 _Position;
        [DataMember(Name = "rotation")]
        public Quaternion _Rotation;

        public static readonly Pose Default = new Pose(Vector3.Zero, Quaternion.Identity);
        public Pose(Vector3 position, Quaternion rotation)
        {
            _Position = position;
            _Rotation = rotation;
        }

        /// <summary>
        /// Takes translation from M41 to M43 and rotation from the upper 3x3, which should be a
        /// pure rotation; the result is stored without normalizing.
        /// </summary>
        public Pose(Matrix4x4 matrix)
        {
            _Position = matrix.Translation;
            _Rotation = Quaternion.CreateFromRotationMatrix(matrix);
        }

        public Vector3 Position { get => _Position; set => _Position = value; }
        /// <summary>
        /// Only this setter normalizes; the public fields and the matrix constructor store the
        /// rotation as given.
        /// </summary>
        public Quaternion Rotation { get => _Rotation; set => _Rotation = Quaternion.Normalize(value); }

        /// <summary>
        /// Applies offset in the frame of basePose: rotations multiply, and the offset position is
        /// rotated by basePose and then shifted, e.g. base at (1,0,0) turned 90° about z plus
        /// offset at (1,0,0) gives (1,1,0).
        /// </summary>
        public static Pose operator +(Pose basePose, Pose offset)
        {
            return new Pose
            {
                Rotation = basePose.Rotation * offset.Rotation,
                Position = Vector3.Transform(offset.Position, basePose.Rotation) + basePose.Position
            };
        }

        /// <summary>
        /// Undoes from's translation and then its rotation on the position, and prepends from's
        /// inverse rotation to to's rotation.
        /// </summary>
        public static Pose operator -(Pose to, Pose from)
        {
            Pose result = new Pose();

            var fi = Quaternion.Inverse(from.Rotation);
            var tr = to.Position - from.Position;
            result.Position = Vector3.Transform(tr, fi); // remove global rotation, leaves local rotation
            result.Rotation = fi * to.Rotation; // remove local rotation
            return result;
        }

        public Pose Inverse
        {
            get
            {
                var fiInv = Quaternion.Inverse(Rotation);
                return new Pose(Vector3.Transform(-Position, fiInv), fiInv);
            }
        }

        /// <summary>
        /// System.Numerics uses row vectors, so the translation goes into M41 to M43.
        /// </summary>
        public Matrix4x4 ToMatrix()
        {
            var result = Matrix4x4.CreateFromQuaternion(Rotation);
            result.Translation = Position;
            return result;
        }

        public enum eArrayFormat
        {
            PxPyPzRxRyRzRw,
            RxRyRzRwPxPyPz
        }

        /// <summary>
        /// Quaternion components are read in x, y, z, w order, e.g. {1,2,3,0,0,0,1} as
        /// PxPyPzRxRyRzRw gives position (1,2,3) with identity rotation.
        /// </summary>
        public Pose(float[] p, eArrayFormat format)
        {
            switch (format)
            {
                case eArrayFormat.PxPyPzRxRyRzRw:
                    if (p != null && p.Length == 7)
                    {
                        _Position = new Vector3(p[0], p[1], p[2]);
                        _Rotation = Quaternion.Normalize(new Quaternion(p[3], p[4], p[5], p[6]));
                        return;
                    }
                    break;
                case eArrayFormat.RxRyRzRwPxPyPz:
                    if (p != null && p.Length == 7)
                    {
                        _Rotation = Quaternion.Normalize(new Quaternion(p[0], p[1], p[2], p[3]));
                        _Position = new Vector3(p[4], p[5], p[6]);
                        return;
                    }
                    break;
            }
            // Reached for a null array, a length other than seven, or an unknown format, which
            // gives the origin with identity rotation.
            this = Default;
        }
    }
}
