/*
 * Stand-in for HelixToolkit's WPF viewport and cameras, written from their callers in this repo.
 * Nothing is rendered: InvalidateRender raises OnRendered once on the dispatcher, as a frame
 * would. Real work: camera moves (SetView, ChangeDirection, ZoomExtents, MoveCameraPosition),
 * FindHits through the scene nodes of Items, and Mouse3DDown/Move/Up raised on the element hit.
 * Plain stand-ins: CameraRotationMode, ModelUpDirection, RotationSensitivity, EffectsManager.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using HelixToolkit.SharpDX.Core;
using HelixToolkit.SharpDX.Core.Model.Scene;

namespace HelixToolkit.Wpf.SharpDX {
  public enum CameraRotationMode { Trackball, Turntable, Turnball }

  public abstract class Camera {
    public abstract CameraCore CameraInternal { get; }
    public Point3D Position { get => CameraInternal.Position.ToPoint3D(); set => CameraInternal.Position = value.ToVector3(); }
    public Vector3D LookDirection { get => CameraInternal.LookDirection.ToVector3D(); set => CameraInternal.LookDirection = value.ToVector3(); }
    public Vector3D UpDirection { get => CameraInternal.UpDirection.ToVector3D(); set => CameraInternal.UpDirection = value.ToVector3(); }
  }

  public abstract class ProjectionCamera : Camera {
    private ProjectionCameraCore Core => (ProjectionCameraCore)CameraInternal;
    public double NearPlaneDistance { get => Core.NearPlaneDistance; set => Core.NearPlaneDistance = (float)value; }
    public double FarPlaneDistance { get => Core.FarPlaneDistance; set => Core.FarPlaneDistance = (float)value; }
  }

  public class PerspectiveCamera : ProjectionCamera {
    private readonly PerspectiveCameraCore core = new PerspectiveCameraCore();
    public override CameraCore CameraInternal => core;
    public double FieldOfView { get => core.FieldOfView; set => core.FieldOfView = (float)value; }
  }

  public class OrthographicCamera : ProjectionCamera {
    private readonly OrthographicCameraCore core = new OrthographicCameraCore();
    public override CameraCore CameraInternal => core;
    public double Width { get => core.Width; set => core.Width = (float)value; }
  }

  public static class CameraExtensions {
    /// <summary>Moves the camera by delta given in its own frame: X right, Y up, Z along the look direction.</summary>
    public static void MoveCameraPosition(this Camera camera, Vector3D delta) {
      var z = camera.LookDirection;
      z.Normalize();
      var x = Vector3D.CrossProduct(z, camera.UpDirection);
      x.Normalize();
      var y = Vector3D.CrossProduct(x, z);
      camera.Position += x * delta.X + y * delta.Y + z * delta.Z;
    }
  }

  [ContentProperty(nameof(Items))]
  public class Viewport3DX : Control, IViewport3DX, IRenderHost {
    public static readonly DependencyProperty CameraProperty = DependencyProperty.Register(nameof(Camera), typeof(Camera), typeof(Viewport3DX));
    public static readonly DependencyProperty CameraRotationModeProperty = DependencyProperty.Register(nameof(CameraRotationMode), typeof(CameraRotationMode), typeof(Viewport3DX));
    public static readonly DependencyProperty ModelUpDirectionProperty = DependencyProperty.Register(nameof(ModelUpDirection), typeof(Vector3D), typeof(Viewport3DX), new PropertyMetadata(new Vector3D(0, 1, 0)));
    public static readonly DependencyProperty RotationSensitivityProperty = DependencyProperty.Register(nameof(RotationSensitivity), typeof(double), typeof(Viewport3DX), new PropertyMetadata(1.0));
    public static readonly DependencyProperty EffectsManagerProperty = DependencyProperty.Register(nameof(EffectsManager), typeof(IEffectsManager), typeof(Viewport3DX));

    private bool renderPending;
    private Element3D mouseElement;

    public Viewport3DX() {
      RenderContext = new RenderContext(this);
      Items.CollectionChanged += (s, e) => {
        if (IsLoaded && e.NewItems != null) foreach (Element3D item in e.NewItems) item.SceneNode.Attach(this);
        if (e.OldItems != null) foreach (Element3D item in e.OldItems) item.SceneNode.Detach();
        InvalidateRender();
      };
      Loaded += (s, e) => { foreach (var node in Renderables) node.Attach(this); InvalidateRender(); };
      Unloaded += (s, e) => { foreach (var node in Renderables) node.Detach(); };
    }

    public Camera Camera { get => (Camera)GetValue(CameraProperty); set => SetValue(CameraProperty, value); }
    public CameraRotationMode CameraRotationMode { get => (CameraRotationMode)GetValue(CameraRotationModeProperty); set => SetValue(CameraRotationModeProperty, value); }
    public Vector3D ModelUpDirection { get => (Vector3D)GetValue(ModelUpDirectionProperty); set => SetValue(ModelUpDirectionProperty, value); }
    public double RotationSensitivity { get => (double)GetValue(RotationSensitivityProperty); set => SetValue(RotationSensitivityProperty, value); }
    public IEffectsManager EffectsManager { get => (IEffectsManager)GetValue(EffectsManagerProperty); set => SetValue(EffectsManagerProperty, value); }
    public ObservableCollection<Element3D> Items { get; } = new ObservableCollection<Element3D>();
    public RenderContext RenderContext { get; }
    public CameraCore CameraCore => Camera?.CameraInternal;
    public IEnumerable<SceneNode> Renderables => Items.Select(i => i.SceneNode);

    public event EventHandler OnRendered;

    public void InvalidateRender() {
      if (renderPending) return;
      renderPending = true;
      Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() => {
        renderPending = false;
        OnRendered?.Invoke(this, EventArgs.Empty);
      }));
    }

    public IList<HitTestResult> FindHits(Point position) => IViewportExtensions.FindHits(this, position.ToVector2());

    /// <summary>
    /// The animationTime argument is ignored and the camera jumps at once, so ChangeDirection and
    /// both ZoomExtents overloads jump too; the real viewport animates the camera over that many
    /// milliseconds.
    /// </summary>
    public void SetView(Point3D newPosition, Vector3D newDirection, Vector3D newUpDirection, double animationTime) {
      if (Camera == null) return;
      Camera.Position = newPosition;
      Camera.LookDirection = newDirection;
      Camera.UpDirection = newUpDirection;
      InvalidateRender();
    }

    /// <summary>Looks along newDirection at the same target from the same distance.</summary>
    public void ChangeDirection(Vector3D newDirection, Vector3D newUpDirection, double animationTime = 500) {
      if (Camera == null) return;
      var target = Camera.Position + Camera.LookDirection;
      newDirection.Normalize();
      SetView(target - newDirection * Camera.LookDirection.Length, newDirection * Camera.LookDirection.Length, newUpDirection, animationTime);
    }

    public void ZoomExtents(Rect3D bounds, double animationTime = 0) {
      if (bounds.IsEmpty) return;
      var size = new Vector3D(bounds.SizeX, bounds.SizeY, bounds.SizeZ);
      ZoomExtents(bounds.Location + size * 0.5, size.Length * 0.5, animationTime);
    }

    /// <summary>Keeps the look direction and frames the sphere (center, radius).</summary>
    public void ZoomExtents(Point3D center, double radius, double animationTime = 0) {
      if (Camera == null) return;
      var dir = Camera.LookDirection;
      dir.Normalize();
      var distance = radius * 2;
      if (Camera is PerspectiveCamera perspective) distance = radius / Math.Sin(perspective.FieldOfView * Math.PI / 360);
      if (Camera is OrthographicCamera orthographic) orthographic.Width = radius * 2;
      SetView(center - dir * distance, dir * distance, Camera.UpDirection, animationTime);
    }

    protected override void OnMouseDown(MouseButtonEventArgs e) {
      base.OnMouseDown(e);
      var hit = HitAt(e);
      mouseElement = hit?.ModelHit as Element3D;
      mouseElement?.RaiseMouse3DDown(new MouseDown3DEventArgs(mouseElement, hit, e.GetPosition(this), this, e));
    }

    protected override void OnMouseMove(MouseEventArgs e) {
      base.OnMouseMove(e);
      var hit = HitAt(e);
      var element = mouseElement ?? hit?.ModelHit as Element3D;
      element?.RaiseMouse3DMove(new MouseMove3DEventArgs(element, hit, e.GetPosition(this), this, e));
    }

    protected override void OnMouseUp(MouseButtonEventArgs e) {
      base.OnMouseUp(e);
      var hit = HitAt(e);
      var element = mouseElement ?? hit?.ModelHit as Element3D;
      mouseElement = null;
      element?.RaiseMouse3DUp(new MouseUp3DEventArgs(element, hit, e.GetPosition(this), this, e));
    }

    private HitTestResult HitAt(MouseEventArgs e) => FindHits(e.GetPosition(this)).FirstOrDefault();
  }
}
