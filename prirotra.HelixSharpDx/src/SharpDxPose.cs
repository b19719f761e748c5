/*
 * A rigid pose made of a position and a rotation quaternion. The + operator places an offset pose
 * inside a base pose, and - expresses one pose in another's frame, so a + (b - a) gives b. Inverse
 * undoes a pose, so p + p.Inverse is the identity. The Rotation setter normalizes, but the public
 * field and the two-value constructor keep the quaternion as given.
 */
using System.Runtime.Serialization;
using SharpDX;

namespace prirotra.HelixSharpDx
{
	[DataContract]
	[System.Obsolete("use prirotra.DotNet")]
	public struct SharpDxPose
	{
		[DataMember(Name = "position")]
		public Vector3 Position;

		[DataMember(Name = "rotation")]
		public Quaternion _Rotation;

		public static readonly SharpDxPose Default = new SharpDxPose(Vector3.Zero, Quaternion.Identity);

		public enum eArrayFormat
		{
			PxPyPzRxRyRzRw,
			RxRyRzRwPxPyPz
		}

		public SharpDxPose(Vector3 pPosition, Quaternion pRotation)
		{
			Position = pPosition;
			_Rotation = pRotation;
		}

		public SharpDxPose(Matrix pMatrix)
		{
			// Decompose splits off and discards the scale, keeping rotation and translation.
			pMatrix.Decompose(out var _, out _Rotation, out Position);
		}

		public Quaternion Rotation
		{
			get => _Rotation;
			set => _Rotation = Quaternion.Normalize(value);
		}

		/// <summary>
		/// Example: a base at (1,0,0) turned 90° about Z rotates an offset at (1,0,0) to (0,1,0),
		/// which lands at (1,1,0).
		/// </summary>
		public static SharpDxPose operator +(SharpDxPose pBase, SharpDxPose pOffset) => new SharpDxPose
		                                                                                {
			                                                                                Rotation = pBase.Rotation * pOffset.Rotation,
			                                                                                Position = Vector3.Transform(pOffset.Position, pBase.Rotation) + pBase.Position
		                                                                                };

		public static SharpDxPose operator -(SharpDxPose pTo, SharpDxPose pFrom)
		{
			var tOut = new SharpDxPose();
			var tInvFrom = Quaternion.Invert(pFrom.Rotation);
			var tNormalPos = pTo.Position - pFrom.Position;
			tOut.Position = Vector3.Transform(tNormalPos, tInvFrom);
			tOut.Rotation = tInvFrom * pTo.Rotation;
			return tOut;
		}

		public SharpDxPose Inverse
		{
			get
			{
				var tRotationInv = Quaternion.Invert(Rotation);
				return new SharpDxPose(Vector3.Transform(-Position, tRotationInv), tRotationInv);
			}
		}

		/// <summary>
		/// A scale of 1 rebuilds a pure rotate-then-translate matrix.
		/// </summary>
		public Matrix ToMatrix() => Matrix.AffineTransformation(1, Rotation, Position);

		public SharpDxPose(float[] p, eArrayFormat format)
		{
			switch (format)
			{
				case eArrayFormat.PxPyPzRxRyRzRw:
					if ((p != null) && (p.Length == 7))
					{
						Position = new Vector3(p[0], p[1], p[2]);
						_Rotation = Quaternion.Normalize(new Quaternion(p[3], p[4], p[5], p[6]));
						return;
					}

					break;
				case eArrayFormat.RxRyRzRwPxPyPz:
					if ((p != null) && (p.Length == 7))
					{
						_Rotation = Quaternion.Normalize(new Quaternion(p[0], p[1], p[2], p[3]));
						Position = new Vector3(p[4], p[5], p[6]);
						return;
					}

					break;
			}

			// Null, wrong-length input or an unknown format falls back to Default; assigning this
			// also sets every field, as a struct constructor must.
			this = Default;
		}
	}
}
