/*
 * Camera helpers for a Helix viewport. One sets a top-down view that compensates an object's pose.
 * One derives, from the current camera, the object rotation that would produce that view. One
 * zooms to the meshes under a scene node.
 */
using prirotra.HelixSharpDx.Wpf;
using HelixToolkit.Wpf.SharpDX;
using System;
using System.Windows.Media.Media3D;

namespace prirotra.HelixSharpDx.Wpf
{
    public static class ViewportExtensions
    {
        public static void SetViewLookDownByCompensationPose(this Viewport3DX viewport, SharpDxPose pose)
        {
            // The view is expressed in the pose's frame by undoing its rotation. An identity pose
            // at the origin gives a camera at (0, 10, 0) looking along Down with ForwardRH, (0, 0,
            // -1), as up; the trailing 0 means no animation.
            var invertedRot = SharpDX.Quaternion.Invert(pose.Rotation);
            viewport.SetView(
                SharpDX.Vector3.Transform(-pose.Position + SharpDX.Vector3.Up * 10.0f, invertedRot).ToPoint3D(),
                SharpDX.Vector3.Transform(SharpDX.Vector3.Down, invertedRot).ToVector3D(),
                SharpDX.Vector3.Transform(SharpDX.Vector3.ForwardRH, invertedRot).ToVector3D(),
                0);
        }

        /// <summary>
        /// The object rotation that turns the current view into the look-down view: the look
        /// direction goes to Down and the up direction to ForwardRH, the view that
        /// SetViewLookDownByCompensationPose sets for a pose with this rotation.
        /// </summary>
        public static SharpDX.Quaternion ObjectRotationLookDown(this HelixToolkit.Wpf.SharpDX.Camera camera)
        {
            var look = SharpDX.Vector3.Normalize(camera.CameraInternal.LookDirection);
            // right and the recomputed up form an orthonormal basis with look, even when
            // UpDirection is not perpendicular to the look direction.
            var right = SharpDX.Vector3.Normalize(SharpDX.Vector3.Cross(look, camera.CameraInternal.UpDirection));
            var up = SharpDX.Vector3.Cross(right, look);
            // Rows hold the x, y and z components of right, up and look, so a row vector times
            // this matrix gives its coordinates along right, up and look.
            var toCamera = new SharpDX.Matrix(right.X, up.X, look.X, 0, right.Y, up.Y, look.Y, 0, right.Z, up.Z, look.Z, 0, 0, 0, 0, 1);
            // Maps camera coordinates (a, b, c) to (a, -c, -b): look (0, 0, 1) becomes Down and up
            // (0, 1, 0) becomes (0, 0, -1), which is ForwardRH.
            var toLookDown = new SharpDX.Matrix(1, 0, 0, 0, 0, 0, -1, 0, 0, -1, 0, 0, 0, 0, 0, 1);
            return SharpDX.Quaternion.RotationMatrix(toCamera * toLookDown);
        }

        public static void ZoomNode(this Viewport3DX pViewport, HelixToolkit.SharpDX.Core.Model.Scene.SceneNode pNode, SharpDX.BoundingSphere pFallback)
        {
            var newBound = pFallback;
            foreach (var node in SceneNodeExtensions.GetSceneNodeByType<HelixToolkit.SharpDX.Core.Model.Scene.MeshNode>(pNode))
            {
                if (node.Geometry == null)
                {
                    continue;
                }

                var bound = node.Geometry.BoundingSphere;
                // Each mesh halves the distance from the running centre to its own, so later nodes
                // weigh more. Fallback centre (0, 0, 0) radius 1, then spheres at (4, 0, 0) radius
                // 2 and (8, 0, 0) radius 1, give centre (5, 0, 0) radius 2. With no meshes the
                // fallback is used unchanged.
                newBound.Center = (newBound.Center + bound.Center) * 0.5f;
                newBound.Radius = System.MathF.Max(newBound.Radius, bound.Radius);
            }
            pViewport.ZoomExtents(newBound.Center.ToPoint3D(), newBound.Radius);
        }
    }
}
