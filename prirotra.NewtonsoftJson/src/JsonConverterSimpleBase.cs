/*
 * Base for converters that store a T as one flat JSON object. Subclasses supply OnWrite for the
 * name-value pairs, OnReadSingle for each top-level token, and DefaultRead for the starting value
 * that any absent property keeps.
 */
using System;
using Newtonsoft.Json;

namespace prirotra.NewtonsoftJson {
  public abstract class JsonConverterSimpleBase<T> : JsonConverter {
    protected abstract void OnWrite(JsonWriter target, T p);
    protected abstract void OnReadSingle(JsonReader target, ref T result);
    protected abstract T DefaultRead();
    public override bool CanConvert(Type objectType)
      => objectType == typeof(T);

    /// <summary>
    /// Wraps the subclass's output in a single object, so OnWrite should write only name-value
    /// pairs.
    /// </summary>
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
      writer.WriteStartObject();
      this.OnWrite(writer, (T)value);
      writer.WriteEndObject();
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
      T result = DefaultRead();
      // Depth starts at 1 because the reader already sits on the object's opening token. Tokens
      // inside nested objects are skipped, and the matching EndObject ends the loop.
      int depth = 1;
      while (reader.Read()) {
        if (reader.TokenType == JsonToken.StartObject)
          depth++;
        else if (reader.TokenType == JsonToken.EndObject) {
          depth--;
          if (depth > 0)
            continue;
          break;
        } else if (depth == 1)
          this.OnReadSingle(reader, ref result);
      }
      return result;
    }
  }
}
