/*
 * Declares a settable local pose and a parent link, so poses can form a chain.
 */
using System;

namespace prirotra.HelixSharpDx
{
    [Obsolete("use prirotra.DotNet")]
    public interface SharpDxIinPoseHierarchy
    {
        SharpDxPose PoseLocal { get; set; }

        SharpDxIinPoseHierarchy PoseParent { get; set; }
    }
}
