/*
 * Stand-in for HelixToolkit's scene graph, written from its callers in this repo. Nothing is
 * rendered. Real work: the tree (parents, children, ChildNodeAdded), model matrices, attach events,
 * bounds with transform, traversal, and ray hit tests that descend to the geometry.
 * Plain stand-ins: materials (MaterialCore keeps a Name), CullMode/InvertNormal, the X-ray node.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using HelixToolkit.SharpDX.Core.Model;
using HelixToolkit.SharpDX.Core.Model.Scene;
using SharpDX;
using SharpDX.Direct3D11;

namespace HelixToolkit.SharpDX.Core.Model {
  /// <summary>
  /// Holds only a name here; in HelixToolkit MaterialCore is abstract, and its subclasses carry the
  /// shading properties.
  /// </summary>
  public class MaterialCore {
    public string Name { get; set; }
  }
}

namespace HelixToolkit.SharpDX.Core {
  /// <summary>
  /// Empty in this stub, so a host passes nothing to the nodes; HelixToolkit's IRenderHost carries
  /// the rendering device and the effects manager.
  /// </summary>
  public interface IRenderHost { }

  public static class SceneNodeExtensions {
    public static IList<T> GetSceneNodeByType<T>(SceneNode node) where T : SceneNode => node.Traverse(false).OfType<T>().ToList();
  }

  public static class TreeTraverser {
    /// <summary>The node and all below it, depth first, parents before children; onlyRendering skips hidden subtrees.</summary>
    public static IEnumerable<SceneNode> Traverse(this SceneNode root, bool onlyRendering) {
      var stack = new Stack<SceneNode>();
      stack.Push(root);
      while (stack.Count > 0) {
        var node = stack.Pop();
        if (onlyRendering && !node.Visible) continue;
        yield return node;
        for (var i = node.Items.Count - 1; i >= 0; i--) stack.Push(node.Items[i]);
      }
    }

    /// <summary>The node and its ancestors up to the root.</summary>
    public static IEnumerable<SceneNode> TraverseUp(this SceneNode node) {
      for (; node != null; node = node.Parent) yield return node;
    }
  }
}

namespace HelixToolkit.SharpDX.Core.Model.Scene {
  public class SceneNode {
    protected readonly List<SceneNode> ItemsInternal = new List<SceneNode>();

    public SceneNode() { Items = ItemsInternal.AsReadOnly(); }

    public string Name { get; set; }
    public IList<SceneNode> Items { get; }
    public SceneNode Parent { get; internal set; }
    /// <summary>The element that made this node, if any; hit results name it as ModelHit.</summary>
    public object WrapperSource { get; set; }
    public bool Visible { get; set; } = true;
    public bool IsHitTestVisible { get; set; } = true;
    public Matrix ModelMatrix { get; set; } = Matrix.Identity;
    public Matrix TotalModelMatrix => Parent == null ? ModelMatrix : ModelMatrix * Parent.TotalModelMatrix;
    public IRenderHost RenderHost { get; private set; }
    public bool IsAttached { get; private set; }

    public event EventHandler Attached;
    public event EventHandler Detached;

    public void Attach(IRenderHost host) {
      if (IsAttached) return;
      RenderHost = host;
      IsAttached = OnAttach(host);
      if (!IsAttached) return;
      foreach (var item in ItemsInternal) item.Attach(host);
      Attached?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Always true here, so a node attaches to any host, null included, and no render core or GPU
    /// resources are made, unlike HelixToolkit, which sets these up on attach.
    /// </summary>
    protected virtual bool OnAttach(IRenderHost host) => true;

    public void Detach() {
      if (!IsAttached) return;
      foreach (var item in ItemsInternal) item.Detach();
      IsAttached = false;
      RenderHost = null;
      Detached?.Invoke(this, EventArgs.Empty);
    }

    public virtual bool HasBound => false;
    public virtual BoundingBox BoundsWithTransform => default;

    public bool HitTest(HitTestContext context, ref List<HitTestResult> hits) =>
      Visible && IsHitTestVisible && OnHitTest(context, TotalModelMatrix, ref hits);

    protected virtual bool OnHitTest(HitTestContext context, Matrix totalModelMatrix, ref List<HitTestResult> hits) => false;
  }

  public class GroupNodeBase : SceneNode {
    public sealed class OnChildNodeChangedArgs : EventArgs {
      public OnChildNodeChangedArgs(SceneNode node) { Node = node; }
      public SceneNode Node { get; }
    }

    public event EventHandler<OnChildNodeChangedArgs> ChildNodeAdded;
    public event EventHandler<OnChildNodeChangedArgs> ChildNodeRemoved;

    public bool AddChildNode(SceneNode node) {
      if (node == null || node.Parent != null) return false;
      ItemsInternal.Add(node);
      node.Parent = this;
      if (IsAttached) node.Attach(RenderHost);
      ChildNodeAdded?.Invoke(this, new OnChildNodeChangedArgs(node));
      return true;
    }

    public bool RemoveChildNode(SceneNode node) {
      if (!ItemsInternal.Remove(node)) return false;
      node.Detach();
      node.Parent = null;
      ChildNodeRemoved?.Invoke(this, new OnChildNodeChangedArgs(node));
      return true;
    }

    public void Clear() {
      foreach (var node in ItemsInternal.ToArray()) RemoveChildNode(node);
    }

    protected override bool OnHitTest(HitTestContext context, Matrix totalModelMatrix, ref List<HitTestResult> hits) {
      var hit = false;
      foreach (var item in ItemsInternal) hit |= item.HitTest(context, ref hits);
      return hit;
    }
  }

  public class GroupNode : GroupNodeBase { }

  public class GeometryNode : SceneNode {
    public Geometry3D Geometry { get; set; }

    public override bool HasBound => Geometry?.Positions?.Count > 0;

    /// <summary>Geometry.Bound with its corners moved by TotalModelMatrix.</summary>
    public override BoundingBox BoundsWithTransform {
      get {
        if (!HasBound) return default;
        var m = TotalModelMatrix;
        return BoundingBox.FromPoints(Geometry.Bound.GetCorners().Select(c => Vector3.TransformCoordinate(c, m)).ToArray());
      }
    }

    protected override bool OnHitTest(HitTestContext context, Matrix totalModelMatrix, ref List<HitTestResult> hits) =>
      Geometry != null && Geometry.HitTest(context, totalModelMatrix, ref hits, WrapperSource ?? this);
  }

  public class MaterialGeometryNode : GeometryNode {
    public MaterialCore Material { get; set; }
  }

  public class MeshNode : MaterialGeometryNode {
    /// <summary>
    /// Stored only; nothing here culls faces or flips normals, as these settings do when
    /// HelixToolkit renders.
    /// </summary>
    public CullMode CullMode { get; set; } = CullMode.None;
    public bool InvertNormal { get; set; }
  }

  public class LineNode : MaterialGeometryNode { }

  /// <summary>
  /// Keeps only the pass name; nothing draws the X-ray grid that HelixToolkit's node renders as a
  /// post effect.
  /// </summary>
  public class NodePostEffectXRayGrid : SceneNode {
    public string XRayDrawingPassName { get; set; }
  }
}
