/*
 * Turns a SharpDX pose into a WPF Transform3D made from a quaternion rotation and a translation by
 * the pose's Position, with the translation appended to the rotation.
 */
using HelixToolkit.Wpf.SharpDX;
using SharpDX;
using System.Windows.Media.Media3D;

namespace prirotra.HelixSharpDx.Wpf
{
    public static class SharpDxPoseExtensions
    {
        public static Transform3D ToTransform3D(this SharpDxPose pose)
        {
            // The quaternion is taken from the _Rotation field's components, widened from float to
            // double.
            var rot = new RotateTransform3D
            {
                Rotation = new QuaternionRotation3D
                {
                    Quaternion = new System.Windows.Media.Media3D.Quaternion(
                        pose._Rotation.X,
                        pose._Rotation.Y,
                        pose._Rotation.Z,
                        pose._Rotation.W)
                }
            };
            var trans = new TranslateTransform3D(pose.Position.ToVector3D());
            return rot.AppendTransform(trans);
        }
    }
}
