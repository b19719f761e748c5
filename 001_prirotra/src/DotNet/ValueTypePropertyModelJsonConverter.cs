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
    }
}
