/*
 * Recursively composes the parents' total poses with the local pose, root first.
 */
namespace prirotra.HelixSharpDx
{
	public static class SharpDxInPoseHierarchyExtensions
	{
		public static SharpDxPose PoseTotal(this SharpDxIinPoseHierarchy p)
			=> p.PoseParent == null ? p.PoseLocal : p.PoseParent.PoseTotal() + p.PoseLocal;
	}
}
