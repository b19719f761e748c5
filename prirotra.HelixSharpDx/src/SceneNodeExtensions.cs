/*
 * Walks HelixToolkit scene trees to set materials, find nodes by name and merge bounds. FindNode
 * builds on the depth-first DoRecursive; the other methods use HelixToolkit's traversal helpers.
 */
using System;
using System.Collections.Generic;
using HelixToolkit.SharpDX.Core.Model;
using SharpDX;
using CullMode = SharpDX.Direct3D11.CullMode;

namespace prirotra.HelixSharpDx
{
	public static class SceneNodeExtensions
	{
		public static void Paint(this HelixToolkit.SharpDX.Core.Model.Scene.SceneNode pSceneNode, MaterialCore pMaterial)
		{
			var tGeometryNodes = pSceneNode.GetSceneNodeByType<HelixToolkit.SharpDX.Core.Model.Scene.MeshNode>();
			foreach (var t in tGeometryNodes) t.Material = pMaterial;
		}

		public static void ToVisibleBackface(this HelixToolkit.SharpDX.Core.Model.Scene.MeshNode p)
		{
			// Culling front faces leaves only the back faces drawn, and InvertNormal flips the
			// normals to match them.
			p.CullMode = CullMode.Front;
			p.InvertNormal = true;
		}

		public static IList<T> GetSceneNodeByType<T>(this HelixToolkit.SharpDX.Core.Model.Scene.SceneNode pSceneNode) where T : HelixToolkit.SharpDX.Core.Model.Scene.SceneNode => HelixToolkit.SharpDX.Core.SceneNodeExtensions.GetSceneNodeByType<T>(pSceneNode);

		public static void DoRecursive(this HelixToolkit.SharpDX.Core.Model.Scene.SceneNode pCurrent, Action<HelixToolkit.SharpDX.Core.Model.Scene.SceneNode> pAction)
		{
			// Pre-order and depth-first: each node is visited before its children.
			pAction(pCurrent);
			foreach (var t in pCurrent.Items) t.DoRecursive(pAction);
		}

		public static HelixToolkit.SharpDX.Core.Model.Scene.SceneNode FindNode(this HelixToolkit.SharpDX.Core.Model.Scene.SceneNode pRoot, string pName)
		{
			HelixToolkit.SharpDX.Core.Model.Scene.SceneNode tOut = null;
			pRoot.DoRecursive(p =>
			                  {
				                  // The search never stops early, so with duplicate names the last
				                  // match in visit order wins; with no match the result is null.
				                  if (p.Name == pName) tOut = p;
			                  });
			return tOut;
		}

		public static BoundingBox? TotalBoundingBox(this HelixToolkit.SharpDX.Core.Model.Scene.SceneNode pRoot, bool onlyRendering = false)
		{
			BoundingBox? tOut = null;
			var tNodes = HelixToolkit.SharpDX.Core.TreeTraverser.Traverse(pRoot, onlyRendering);
			foreach (var t in tNodes)
			{
				// Nodes without bounds are skipped. The result stays null if no node has bounds;
				// otherwise it merges all the transformed boxes.
				if (!t.HasBound) continue;
				tOut = tOut == null ? t.BoundsWithTransform : BoundingBox.Merge(tOut.Value, t.BoundsWithTransform);
			}

			return tOut;
		}
	}
}
