/*
 * Converts quaternions to a rotation-only pose, or to Euler angles in radians with X as roll, Y as
 * pitch and Z as yaw.
 */
using System;
using System.Numerics;

namespace prirotra.DotNet
{
    public static class QuaternionExtensions
    {
        public static Pose ToPose(this Quaternion p)
        {
            return new Pose(Vector3.Zero, p);
        }

        /// <summary>
        /// Expects a unit quaternion, e.g. (0,0,√½,√½), a quarter turn about z, gives siny_cosp 1
        /// and cosy_cosp 0, so yaw is π/2.
        /// </summary>
        public static Vector3 ToEuler(this Quaternion p)
        {
            Vector3 angles = new Vector3();

            // roll (x-axis rotation)
            double sinr_cosp = 2.0 * (p.W * p.X + p.Y * p.Z);
            double cosr_cosp = 1.0 - 2.0 * (p.X * p.X + p.Y * p.Y);
            angles.X = (float)Math.Atan2(sinr_cosp, cosr_cosp);

            // pitch (y-axis rotation)
            double sinp = 2.0 * (p.W * p.Y - p.Z * p.X);
            // Rounding can push sinp past ±1, where Asin returns NaN, so pitch is clamped to ±π/2
            // instead.
            if (Math.Abs(sinp) >= 1)
                angles.Y = (float)((0.5 * Math.PI) * Math.Sign(sinp));
            else
                angles.Y = (float)Math.Asin(sinp);

            // yaw (z-axis rotation)
            double siny_cosp = 2 * (p.W * p.Z + p.X * p.Y);
            double cosy_cosp = 1 - 2 * (p.Y * p.Y + p.Z * p.Z);
            angles.Z = (float)Math.Atan2(siny_cosp, cosy_cosp);

            return angles;
        }
    }
}
