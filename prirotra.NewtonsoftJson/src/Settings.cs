/*
 * Builds serializer settings with indented output, $id/$ref tracking for every reference,
 * non-public default constructors allowed, and the Vector3 and Quaternion converters registered.
 */
using prirotra.NewtonsoftJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace prirotra.NewtonsoftJson {
  public static class Settings {
    public static JsonSerializerSettings Create(ISerializationBinder serializationBinder = null) {
      JsonSerializerSettings settings = new JsonSerializerSettings();
      settings.Formatting = Formatting.Indented;
      settings.PreserveReferencesHandling = PreserveReferencesHandling.All;
      // Type names are written and read only when a binder is passed to decide which types they
      // resolve to. Otherwise none are emitted.
      if (serializationBinder != null) {
        settings.TypeNameHandling = TypeNameHandling.All;
        settings.SerializationBinder = serializationBinder;
      } else {
        settings.TypeNameHandling = TypeNameHandling.None;
      }
      settings.ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor;
      settings.Converters.Add(new Vector3Converter());
      settings.Converters.Add(new QuaternionConverter());
      return settings;
    }
  }
}
