/*
 * Converts a Quaternion to an object with w, x, y and z properties and reads them back in any
 * order, ignoring case.
 */
using System.Numerics;
using Newtonsoft.Json;

namespace prirotra.NewtonsoftJson {
  public class QuaternionConverter : JsonConverterSimpleBase<Quaternion> {
    protected override void OnWrite(JsonWriter target, Quaternion p) {
      target.WriteProperty("w", p.W);
      target.WriteProperty("x", p.X);
      target.WriteProperty("y", p.Y);
      target.WriteProperty("z", p.Z);
    }

    protected override void OnReadSingle(JsonReader target, ref Quaternion result) {
      if (target.ReachedProperty("w"))
        result.W = target.ReadAsFloatValue();
      if (target.ReachedProperty("x"))
        result.X = target.ReadAsFloatValue();
      if (target.ReachedProperty("y"))
        result.Y = target.ReadAsFloatValue();
      if (target.ReachedProperty("z"))
        result.Z = target.ReadAsFloatValue();
    }

    /// <summary>
    /// Components absent from the JSON keep their identity values, so {"x":0.5} reads as X=0.5,
    /// Y=0, Z=0, W=1.
    /// </summary>
    protected override Quaternion DefaultRead() => Quaternion.Identity;
  }
}
