using Newtonsoft.Json;

namespace prirotra.DotNet
{
    public class ValueTypePropertyModelJsonConverter<T> : SimpleJsonConverterBase<PropertyModelBase<T>>
        where T : struct
    {
        /// <summary>
        /// Writes only the bare value, not the object around it.
        /// </summary>
        protected override void WriteJson(JsonWriter writer, PropertyModelBase<T> value)
        {
            writer.WriteValue(value.Value);
        }

        /// <summary>
        /// Reads the bare value into the existing object, which the owner has created.
        /// </summary>
        protected override object ReadJson(JsonReader reader, System.Type objectType, PropertyModelBase<T> existingValue)
        {
            existingValue.Value = (T)global::System.Convert.ChangeType(reader.Value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
            return existingValue;
        }
    }
}
