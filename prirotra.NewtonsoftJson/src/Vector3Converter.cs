/*
 * Converts a Vector3 to an object with x, y and z properties and reads them back in any order,
 * ignoring case.
 */
using System.Numerics;
using Newtonsoft.Json;

namespace prirotra.NewtonsoftJson {
  public class Vector3Converter : JsonConverterSimpleBase<Vector3> {
    protected override void OnWrite(JsonWriter target, Vector3 p) {
      target.WriteProperty("x", p.X);
      target.WriteProperty("y", p.Y);
      target.WriteProperty("z", p.Z);
    }

    protected override void OnReadSingle(JsonReader target, ref Vector3 result) {
      if (target.ReachedProperty("x"))
        result.X = target.ReadAsFloatValue();
      if (target.ReachedProperty("y"))
        result.Y = target.ReadAsFloatValue();
      if (target.ReachedProperty("z"))
        result.Z = target.ReadAsFloatValue();
    }

    /// <summary>
    /// Missing components stay zero, so {"y":2} reads as (0, 2, 0).
    /// </summary>
    protected override Vector3 DefaultRead() => Vector3.Zero;
  }
}
