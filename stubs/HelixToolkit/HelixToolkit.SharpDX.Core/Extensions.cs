/*
 * Stand-in for HelixToolkit's small math extensions, written from their callers in this repo
 * (all real work). The served SharpDX.Mathematics 4.0.1 lacks BoundingBox.Center/Size/Width/
 * Height/Depth that callers read; they are given here as extension properties in the global
 * namespace, the one namespace every caller file sees (some import SharpDX but not
 * HelixToolkit.SharpDX.Core, others the reverse).
 */
using System;
using System.Collections.Generic;
using SharpDX;

namespace HelixToolkit.SharpDX.Core {
  public static class BoundingBoxExtensions {
    /// <summary>The box around the points; an empty list gives the default box.</summary>
    public static BoundingBox FromPoints(IList<Vector3> points) {
      if (points == null || points.Count == 0) return new BoundingBox();
      var min = new Vector3(float.MaxValue);
      var max = new Vector3(float.MinValue);
      foreach (var p in points) {
        min = Vector3.Min(min, p);
        max = Vector3.Max(max, p);
      }
      return new BoundingBox(min, max);
    }
  }

  public static class VectorExtensions {
    public static Vector3 Normalized(this Vector3 v) => Vector3.Normalize(v);
    public static Matrix Inverted(this Matrix m) => Matrix.Invert(m);
  }

  public static class Color4Extensions {
    /// <summary>Scales red, green and blue; alpha stays.</summary>
    public static Color4 ChangeIntensity(this Color4 c, float intensity) => new Color4(c.Red * intensity, c.Green * intensity, c.Blue * intensity, c.Alpha);
  }
}

namespace HelixToolkit.SharpDX.Core.Maths {
  /// <summary>Named by a using alias in a caller (Attachment_Engraving); nothing is called on it.</summary>
  public static class MathHelper { }
}

public static class HelixToolkitBoundingBoxMembers {
  extension(BoundingBox b) {
    public Vector3 Center => (b.Minimum + b.Maximum) * 0.5f;
    public Vector3 Size => b.Maximum - b.Minimum;
    public float Width => b.Maximum.X - b.Minimum.X;
    public float Height => b.Maximum.Y - b.Minimum.Y;
    public float Depth => b.Maximum.Z - b.Minimum.Z;
  }
}
