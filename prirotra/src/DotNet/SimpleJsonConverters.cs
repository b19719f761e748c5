/*
 * Adapts Newtonsoft's untyped JsonConverter to typed read and write hooks for T. An array variant
 * wraps the written values in array brackets.
 */
using Newtonsoft.Json;
using System;

namespace prirotra.DotNet
{
    public abstract class SimpleJsonConverterBase<T> : Newtonsoft.Json.JsonConverter
    {
        protected abstract void WriteJson(JsonWriter writer, T value);

        protected abstract object ReadJson(JsonReader reader, Type objectType, T existingValue);

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The cast throws InvalidCastException if value is not a T.
            WriteJson(writer, (T)value);
        }
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A null existing value becomes default(T); the serializer is not passed on to
            // subclasses.
            return ReadJson(reader, objectType, existingValue == null ? default(T) : (T)existingValue);
        }

        public override bool CanConvert(Type objectType)
        {
            // Also accepts types derived from T.
            return typeof(T).IsAssignableFrom(objectType);
        }
    }

    /// <summary>
    /// Only writing is framed here; subclasses must read the array tokens themselves.
    /// </summary>
    public abstract class SimpleJsonArrayConverterBase<T> : SimpleJsonConverterBase<T>
    {
        protected abstract void WriteValues(JsonWriter writer, T from);

        protected override void WriteJson(JsonWriter writer, T value)
        {
            writer.WriteStartArray();
            WriteValues(writer, value);
            writer.WriteEndArray();
        }
    }
}
