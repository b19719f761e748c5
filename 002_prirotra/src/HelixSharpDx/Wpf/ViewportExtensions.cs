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
            // Points and directions are moved by the inverse rotation, so the view sits in the
            // frame that cancels the pose rotation.
            var invertedRot = SharpDX.Quaternion.Invert(pose.Rotation);
            viewport.SetView(
                SharpDX.Vector3.Transform(-pose.Position + SharpDX.Vector3.Up * 10.0f, invertedRot).ToPoint3D(),
                SharpDX.Vector3.Transform(SharpDX.Vector3.Down, invertedRot).ToVector3D(),
                SharpDX.Vector3.Transform(SharpDX.Vector3.ForwardRH, invertedRot).ToVector3D(),
                0);
        }

        /// <summary>
        /// pFallback is the start value, and it is also the result when the node has no meshes with
        /// geometry.
        /// </summary>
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
                // Each mesh pulls the centre halfway toward itself, so meshes seen later weigh
                // more. Example: centres 0, 4, 8 give ((0+4)/2+8)/2 = 5, not 4. The radius is the
                // largest radius, not one enclosing sphere.
                newBound.Center = (newBound.Center + bound.Center) * 0.5f;
                newBound.Radius = System.MathF.Max(newBound.Radius, bound.Radius);
            }
            pViewport.ZoomExtents(newBound.Center.ToPoint3D(), newBound.Radius);
        }
    }
}
