/*
 * Stand-in for HelixToolkit's cameras and viewport queries, written from their callers in this
 * repo. Real work: camera view/projection matrices, Project/UnProject/UnProjectOnPlane and
 * FindHits (a ray through the screen point, hit-tested against the viewport's scene nodes),
 * RenderContext.BoundingFrustum. Plain stand-ins: the effects manager, techniques and passes
 * (names only, no shaders), TextureModel (keeps the stream).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HelixToolkit.SharpDX.Core.Model.Scene;
using HelixToolkit.SharpDX.Core.Shaders;
using SharpDX;

namespace HelixToolkit.SharpDX.Core {
  public class CameraCore {
    public Vector3 Position { get; set; } = new Vector3(0, 0, 5);
    public Vector3 LookDirection { get; set; } = new Vector3(0, 0, -5);
    public Vector3 UpDirection { get; set; } = Vector3.UnitY;
    public Vector3 Target => Position + LookDirection;

    public Matrix CreateViewMatrix() => Matrix.LookAtRH(Position, Target, UpDirection);
    public Matrix GetInversedViewMatrix() => Matrix.Invert(CreateViewMatrix());
    public virtual Matrix CreateProjectionMatrix(float aspectRatio) => Matrix.Identity;
  }

  public class ProjectionCameraCore : CameraCore {
    public float NearPlaneDistance { get; set; } = 0.001f;
    public float FarPlaneDistance { get; set; } = 1e4f;
  }

  public class PerspectiveCameraCore : ProjectionCameraCore {
    /// <summary>Degrees.</summary>
    public float FieldOfView { get; set; } = 45;
    public override Matrix CreateProjectionMatrix(float aspectRatio) =>
      Matrix.PerspectiveFovRH(MathUtil.DegreesToRadians(FieldOfView), aspectRatio, NearPlaneDistance, FarPlaneDistance);
  }

  public class OrthographicCameraCore : ProjectionCameraCore {
    public float Width { get; set; } = 10;
    public override Matrix CreateProjectionMatrix(float aspectRatio) =>
      Matrix.OrthoRH(Width, Width / aspectRatio, NearPlaneDistance, FarPlaneDistance);
  }

  public interface IViewport3DX {
    CameraCore CameraCore { get; }
    RenderContext RenderContext { get; }
    IEnumerable<SceneNode> Renderables { get; }
    double ActualWidth { get; }
    double ActualHeight { get; }
  }

  public class RenderContext {
    private readonly IViewport3DX viewport;

    public RenderContext(IViewport3DX viewport) { this.viewport = viewport; }

    public BoundingFrustum BoundingFrustum => new BoundingFrustum(viewport.GetViewProjectionMatrix());
  }

  public static class IViewportExtensions {
    public static Matrix GetViewProjectionMatrix(this IViewport3DX viewport) {
      var camera = viewport.CameraCore ?? new PerspectiveCameraCore();
      var aspect = viewport.ActualHeight > 0 ? (float)(viewport.ActualWidth / viewport.ActualHeight) : 1f;
      return camera.CreateViewMatrix() * camera.CreateProjectionMatrix(aspect);
    }

    /// <summary>World point to screen pixels (origin top left).</summary>
    public static Vector2 Project(this IViewport3DX viewport, Vector3 point) {
      var p = Vector3.TransformCoordinate(point, viewport.GetViewProjectionMatrix());
      return new Vector2((p.X + 1) / 2 * (float)viewport.ActualWidth, (1 - p.Y) / 2 * (float)viewport.ActualHeight);
    }

    /// <summary>The ray from the near plane through the screen point.</summary>
    public static Ray UnProject(this IViewport3DX viewport, Vector2 point) {
      var inv = Matrix.Invert(viewport.GetViewProjectionMatrix());
      var x = viewport.ActualWidth > 0 ? 2 * point.X / (float)viewport.ActualWidth - 1 : 0;
      var y = viewport.ActualHeight > 0 ? 1 - 2 * point.Y / (float)viewport.ActualHeight : 0;
      var near = Vector3.TransformCoordinate(new Vector3(x, y, 0), inv);
      var far = Vector3.TransformCoordinate(new Vector3(x, y, 1), inv);
      return new Ray(near, Vector3.Normalize(far - near));
    }

    public static bool UnProjectOnPlane(this IViewport3DX viewport, Vector2 p, Vector3 position, Vector3 normal, out Vector3 intersection) {
      var ray = viewport.UnProject(p);
      var plane = new Plane(position, normal);
      return ray.Intersects(ref plane, out intersection);
    }

    /// <summary>All hits of the ray through the screen point, nearest first.</summary>
    public static IList<HitTestResult> FindHits(this IViewport3DX viewport, Vector2 position) {
      var ray = viewport.UnProject(position);
      var context = new HitTestContext(null, ref ray);
      var hits = new List<HitTestResult>();
      foreach (var node in viewport.Renderables) node.HitTest(context, ref hits);
      return hits.OrderBy(h => h.Distance).ToList();
    }
  }

  public interface IEffectsManager {
    RenderTechnique GetTechnique(string name);
  }

  public class RenderTechnique {
    private readonly Dictionary<string, ShaderPass> passes = new Dictionary<string, ShaderPass>();

    public RenderTechnique(string name) { Name = name; }

    public string Name { get; }
    /// <summary>
    /// An unknown pass name makes and keeps a new, empty ShaderPass in this stub, so no lookup ever
    /// fails. The library's technique hands back its shared null pass instead.
    /// </summary>
    public ShaderPass GetPass(string name) => passes.TryGetValue(name, out var p) ? p : passes[name] = new ShaderPass(name);
  }

  public class EffectsManager : IEffectsManager {
    private readonly Dictionary<string, RenderTechnique> techniques = new Dictionary<string, RenderTechnique>();

    public RenderTechnique GetTechnique(string name) => techniques.TryGetValue(name, out var t) ? t : techniques[name] = new RenderTechnique(name);
  }

  /// <summary>
  /// Registers no techniques or passes. The library's DefaultEffectsManager registers its built-in
  /// rendering techniques when it is constructed, but here every technique comes into being only
  /// when GetTechnique first asks for its name.
  /// </summary>
  public class DefaultEffectsManager : EffectsManager {
    public DefaultEffectsManager(Logger.ILogger logger = null) { Logger = logger; }

    public Logger.ILogger Logger { get; }
  }

  public class TextureModel {
    public TextureModel(Stream stream, bool autoCloseStream = false) { CompressedStream = stream; }

    public Stream CompressedStream { get; }
  }
}

namespace HelixToolkit.SharpDX.Core.Shaders {
  public class ShaderPass {
    public ShaderPass(string name) { Name = name; }

    public string Name { get; }
  }
}

namespace HelixToolkit.Logger {
  public enum LogLevel { Trace, Debug, Information, Warning, Error }

  public interface ILogger {
    void Log<MsgType>(LogLevel logLevel, MsgType msg, string className, string methodName, int lineNumber);
  }
}
