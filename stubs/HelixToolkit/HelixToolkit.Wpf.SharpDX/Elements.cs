/*
 * Stand-in for HelixToolkit's WPF 3-D elements, materials and mouse event args, written from their
 * callers in this repo. Each element makes its scene node (OnCreateSceneNode) and keeps it in step
 * with its dependency properties (geometry, material, transform, visibility); group elements put
 * their children's nodes under their own. Materials only keep their values: nothing is drawn.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using HelixToolkit.SharpDX.Core;
using HelixToolkit.SharpDX.Core.Model;
using HelixToolkit.SharpDX.Core.Model.Scene;
using SharpDX;
using SharpDX.Direct3D11;
using Color = System.Windows.Media.Color;
using Geometry3D = HelixToolkit.SharpDX.Core.Geometry3D;
using HitTestResult = HelixToolkit.SharpDX.Core.HitTestResult;
using Point = System.Windows.Point;
using Matrix = SharpDX.Matrix;

namespace HelixToolkit.Wpf.SharpDX {
  public abstract class Material {
    private readonly MaterialCore core = new MaterialCore();
    public string Name { get => core.Name; set => core.Name = value; }
    public static implicit operator MaterialCore(Material m) => m?.core;
  }

  /// <summary>
  /// The colours, shininess and flags here are plain properties that nothing reads or watches, so
  /// changing them draws nothing. In the library they are dependency properties that feed the
  /// material's core.
  /// </summary>
  public class PhongMaterial : Material {
    public Color4 AmbientColor { get; set; }
    public Color4 DiffuseColor { get; set; } = Color4.White;
    public Color4 EmissiveColor { get; set; }
    public Color4 SpecularColor { get; set; }
    public float SpecularShininess { get; set; } = 1;
    public bool EnableFlatShading { get; set; }
    public double VertexColorBlendingFactor { get; set; }
  }

  public class DiffuseMaterial : Material {
    public Color4 DiffuseColor { get; set; } = Color4.White;
    public bool EnableFlatShading { get; set; }
  }

  public class LineMaterial : Material {
    public Color Color { get; set; } = Colors.Black;
    public double Thickness { get; set; } = 1;
    public double Smoothness { get; set; }
    public bool EnableDistanceFading { get; set; }
  }

  public class Mouse3DEventArgs : EventArgs {
    public Mouse3DEventArgs(object source, HitTestResult hitTestResult, Point position, Viewport3DX viewport = null, InputEventArgs originalInputEventArgs = null) {
      Source = source;
      HitTestResult = hitTestResult;
      Position = position;
      Viewport = viewport;
      OriginalInputEventArgs = originalInputEventArgs;
    }

    public object Source { get; }
    public HitTestResult HitTestResult { get; }
    public Point Position { get; }
    public Viewport3DX Viewport { get; }
    public InputEventArgs OriginalInputEventArgs { get; }
  }

  public class MouseDown3DEventArgs : Mouse3DEventArgs {
    public MouseDown3DEventArgs(object source, HitTestResult hitTestResult, Point position, Viewport3DX viewport = null, InputEventArgs originalInputEventArgs = null)
      : base(source, hitTestResult, position, viewport, originalInputEventArgs) { }
  }

  public class MouseMove3DEventArgs : Mouse3DEventArgs {
    public MouseMove3DEventArgs(object source, HitTestResult hitTestResult, Point position, Viewport3DX viewport = null, InputEventArgs originalInputEventArgs = null)
      : base(source, hitTestResult, position, viewport, originalInputEventArgs) { }
  }

  public class MouseUp3DEventArgs : Mouse3DEventArgs {
    public MouseUp3DEventArgs(object source, HitTestResult hitTestResult, Point position, Viewport3DX viewport = null, InputEventArgs originalInputEventArgs = null)
      : base(source, hitTestResult, position, viewport, originalInputEventArgs) { }
  }

  public abstract class Element3DCore : FrameworkContentElement {
    private SceneNode sceneNode;

    /// <summary>Made on first use by OnCreateSceneNode; names this element as its WrapperSource.</summary>
    public SceneNode SceneNode {
      get {
        if (sceneNode != null) return sceneNode;
        sceneNode = OnCreateSceneNode();
        sceneNode.WrapperSource = this;
        SyncNode(sceneNode);
        return sceneNode;
      }
    }

    protected abstract SceneNode OnCreateSceneNode();

    /// <summary>Copies the element's properties onto its node.</summary>
    protected virtual void SyncNode(SceneNode node) { }

    protected static void NodePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      var element = (Element3DCore)d;
      element.SyncNode(element.SceneNode);
    }
  }

  public abstract class Element3D : Element3DCore {
    public static readonly DependencyProperty IsRenderingProperty = DependencyProperty.Register(nameof(IsRendering), typeof(bool), typeof(Element3D), new PropertyMetadata(true, NodePropertyChanged));
    public static readonly DependencyProperty TransformProperty = DependencyProperty.Register(nameof(Transform), typeof(Transform3D), typeof(Element3D), new PropertyMetadata(null, NodePropertyChanged));

    public bool IsRendering { get => (bool)GetValue(IsRenderingProperty); set => SetValue(IsRenderingProperty, value); }
    public Transform3D Transform { get => (Transform3D)GetValue(TransformProperty); set => SetValue(TransformProperty, value); }

    public event EventHandler<MouseDown3DEventArgs> Mouse3DDown;
    public event EventHandler<MouseMove3DEventArgs> Mouse3DMove;
    public event EventHandler<MouseUp3DEventArgs> Mouse3DUp;

    internal void RaiseMouse3DDown(MouseDown3DEventArgs e) => Mouse3DDown?.Invoke(this, e);
    internal void RaiseMouse3DMove(MouseMove3DEventArgs e) => Mouse3DMove?.Invoke(this, e);
    internal void RaiseMouse3DUp(MouseUp3DEventArgs e) => Mouse3DUp?.Invoke(this, e);

    protected override void SyncNode(SceneNode node) {
      node.Visible = IsRendering;
      node.ModelMatrix = Transform?.ToMatrix() ?? Matrix.Identity;
    }
  }

  [ContentProperty(nameof(Children))]
  public class GroupElement3D : Element3D {
    public GroupElement3D() {
      Children.CollectionChanged += (s, e) => {
        var group = SceneNode as GroupNodeBase;
        if (e.Action == NotifyCollectionChangedAction.Reset) group?.Clear();
        if (e.OldItems != null) foreach (Element3D item in e.OldItems) group?.RemoveChildNode(item.SceneNode);
        if (e.NewItems != null) foreach (Element3D item in e.NewItems) group?.AddChildNode(item.SceneNode);
      };
    }

    public ObservableCollection<Element3D> Children { get; } = new ObservableCollection<Element3D>();

    protected override SceneNode OnCreateSceneNode() => new GroupNode();
  }

  public class GroupModel3D : GroupElement3D { }

  public class SceneNodeGroupModel3D : Element3D {
    public GroupNode GroupNode => (GroupNode)SceneNode;
    protected override SceneNode OnCreateSceneNode() => new GroupNode();
  }

  /// <summary>The orientation cube; not drawn, so its node holds nothing.</summary>
  public class ViewBoxModel3D : Element3D {
    protected override SceneNode OnCreateSceneNode() => new GroupNode();
  }

  /// <summary>
  /// These settings are plain properties that are never copied to the X-ray node. The library keeps
  /// them as dependency properties and passes them on to the node.
  /// </summary>
  public class PostEffectMeshXRayGrid : Element3D {
    public string EffectName { get; set; }
    public double DimmingFactor { get; set; }
    public double BlendingFactor { get; set; }
    public int GridDensity { get; set; }
    public Color GridColor { get; set; }
    protected override SceneNode OnCreateSceneNode() => new NodePostEffectXRayGrid();
  }

  public abstract class GeometryModel3D : Element3D {
    public static readonly DependencyProperty GeometryProperty = DependencyProperty.Register(nameof(Geometry), typeof(Geometry3D), typeof(GeometryModel3D), new PropertyMetadata(null, NodePropertyChanged));
    /// <summary>
    /// DepthBias is registered without NodePropertyChanged, so SyncNode never copies it and it
    /// stays on the element. In the library a change to it reaches the scene node.
    /// </summary>
    public static readonly DependencyProperty DepthBiasProperty = DependencyProperty.Register(nameof(DepthBias), typeof(int), typeof(GeometryModel3D));
    /// <summary>
    /// Like DepthBias, PostEffects has no change callback here, so the string never reaches the
    /// node. The library passes it on to the scene node.
    /// </summary>
    public static readonly DependencyProperty PostEffectsProperty = DependencyProperty.Register(nameof(PostEffects), typeof(string), typeof(GeometryModel3D));

    public Geometry3D Geometry { get => (Geometry3D)GetValue(GeometryProperty); set => SetValue(GeometryProperty, value); }
    public int DepthBias { get => (int)GetValue(DepthBiasProperty); set => SetValue(DepthBiasProperty, value); }
    public string PostEffects { get => (string)GetValue(PostEffectsProperty); set => SetValue(PostEffectsProperty, value); }

    protected override void SyncNode(SceneNode node) {
      base.SyncNode(node);
      ((GeometryNode)node).Geometry = Geometry;
    }
  }

  public abstract class MaterialGeometryModel3D : GeometryModel3D {
    public static readonly DependencyProperty MaterialProperty = DependencyProperty.Register(nameof(Material), typeof(Material), typeof(MaterialGeometryModel3D), new PropertyMetadata(null, NodePropertyChanged));

    public Material Material { get => (Material)GetValue(MaterialProperty); set => SetValue(MaterialProperty, value); }

    protected override void SyncNode(SceneNode node) {
      base.SyncNode(node);
      ((MaterialGeometryNode)node).Material = Material;
    }
  }

  public class MeshGeometryModel3D : MaterialGeometryModel3D {
    public static readonly DependencyProperty CullModeProperty = DependencyProperty.Register(nameof(CullMode), typeof(CullMode), typeof(MeshGeometryModel3D), new PropertyMetadata(CullMode.None, NodePropertyChanged));

    public CullMode CullMode { get => (CullMode)GetValue(CullModeProperty); set => SetValue(CullModeProperty, value); }

    protected override SceneNode OnCreateSceneNode() => new MeshNode();

    protected override void SyncNode(SceneNode node) {
      base.SyncNode(node);
      ((MeshNode)node).CullMode = CullMode;
    }
  }
}

namespace HelixToolkit.Wpf.SharpDX.Elements2D {
  /// <summary>Keeps the namespace that callers import; nothing of it is used.</summary>
  internal static class NamespacePlaceholder { }
}

namespace HelixToolkit.Wpf.SharpDX.Model {
  /// <summary>Keeps the namespace that callers import; nothing of it is used.</summary>
  internal static class NamespacePlaceholder { }
}

namespace HelixToolkit.Wpf.SharpDX.Model.Scene2D {
  /// <summary>Keeps the namespace that callers import; nothing of it is used.</summary>
  internal static class NamespacePlaceholder { }
}
