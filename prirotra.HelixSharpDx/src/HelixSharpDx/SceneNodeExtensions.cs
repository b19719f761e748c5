/*
 * Walks and edits scene node trees: assigns a material to all mesh nodes, switches a mesh to draw
 * back faces, runs an action over a tree, searches it, and merges bounds. DoRecursive drives the
 * single-root search, while the list search and the bounds use their own traversals.
 */
using System;
using System.Collections.Generic;
using HelixToolkit.SharpDX.Core;
using HelixToolkit.SharpDX.Core.Model.Scene;
using SharpDX;
using MaterialCore = HelixToolkit.SharpDX.Core.Model.MaterialCore;

namespace prirotra.HelixSharpDx
{
    public static class SceneNodeExtensions
    {
        public static void Paint(this SceneNode pSceneNode, MaterialCore pMaterial)
        {
            foreach (var item in GetSceneNodeByType<MeshNode>(pSceneNode))
            {
                // Every mesh node receives the same material instance.
                item.Material = pMaterial;
            }
        }

        public static void ToVisibleBackface(this MeshNode p)
        {
            // Culling front faces draws the back faces, and inverting normals makes lighting match
            // the faces now drawn.
            p.CullMode = SharpDX.Direct3D11.CullMode.Front;
            p.InvertNormal = true;
        }

        public static IList<T> GetSceneNodeByType<T>(this SceneNode pSceneNode) where T : SceneNode
        {
            return HelixToolkit.SharpDX.Core.SceneNodeExtensions.GetSceneNodeByType<T>(pSceneNode);
        }

        public static void DoRecursive(this SceneNode pCurrent, Action<SceneNode> pAction)
        {
            // Pre-order: a node is handled before its children, and recursion depth equals tree
            // depth.
            pAction.Invoke(pCurrent);
            foreach (var item in pCurrent.Items)
                DoRecursive(item, pAction);
        }

        public static SceneNode FindNodeRecursive(this SceneNode pRoot, Func<SceneNode, bool> predicate)
        {
            SceneNode result = null;
            // Visits the whole tree and overwrites on each match, so the last match in pre-order
            // is returned, or null if none.
            DoRecursive(pRoot, p =>
            {
                if (predicate(p))
                    result = p;
            });
            return result;
        }

        public static SceneNode FindNodeRecursive(this IEnumerable<SceneNode> nodes, Func<SceneNode, bool> predicate)
        {
            foreach (var node in nodes)
            {
                // Depth first, returning the first match and searching no further.
                if (predicate(node))
                    return node;
                var result = node.Items.FindNodeRecursive(predicate);
                if (result != null)
                    return result;
            }

            return null;
        }

        public static BoundingBox? TotalBoundingBox(this SceneNode pRoot, bool onlyRendering = false)
        {
            BoundingBox? result = null;
            foreach (var node in TreeTraverser.Traverse(pRoot, onlyRendering))
            {
                // Nodes without bounds are skipped; null means no node had one, otherwise the
                // transformed bounds are merged.
                if (node.HasBound)
                    result = result.HasValue ? BoundingBox.Merge(result.Value, node.BoundsWithTransform) : node.BoundsWithTransform;
            }

            return result;
        }
    }
}
