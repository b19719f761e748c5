/*
 * Node in a pose tree: a local pose and a settable parent.
 */
namespace prirotra.DotNet
{
    public interface IInPoseHierarchy
    {
        Pose PoseLocal { get; set; }

        IInPoseHierarchy PoseParent { get; set; }
    }
}
