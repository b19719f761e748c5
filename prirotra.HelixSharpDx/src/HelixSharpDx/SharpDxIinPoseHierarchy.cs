/*
 * Obsolete contract for a node that holds its own local pose and a parent node of the same kind.
 */
using System;
using System.Windows.Media.Media3D;

namespace prirotra.HelixSharpDx
{
    [Obsolete("use prirotra.DotNet")]
    public interface SharpDxIinPoseHierarchy
    {
        SharpDxPose PoseLocal { get; set; }
        SharpDxIinPoseHierarchy PoseParent { get; set; }
    }
}
