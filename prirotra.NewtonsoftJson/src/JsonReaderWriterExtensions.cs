/*
 * Helpers shared by the converters: case-insensitive property-name matching, writing a name with
 * its value, and reading the next token as a float.
 */
using System;
using Newtonsoft.Json;

namespace prirotra.NewtonsoftJson {
  public static class JsonReaderWriterExtensions {
    public static bool ReachedProperty(this JsonReader p, string propName) {
      if (p.TokenType == JsonToken.PropertyName
          && String.Equals(p.Value as string, propName, StringComparison.InvariantCultureIgnoreCase))
        return true;
      return false;
    }
    public static void WriteProperty<T>(this JsonWriter p, string name, T newValue) {
      p.WritePropertyName(name);
      p.WriteValue(newValue);
    }
    /// <summary>
    /// Reads the next token as a double and narrows it to float; Value throws if that token is
    /// null.
    /// </summary>
    public static float ReadAsFloatValue(this JsonReader p) => (float)p.ReadAsDouble().Value;
  }
}
