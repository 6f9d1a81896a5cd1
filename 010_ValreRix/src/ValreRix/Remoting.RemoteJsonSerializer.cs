/*
 * Builds shared Json.NET settings for remote messages once, in the static constructor. Both
 * directions write and read $type for objects, bound through a JsonBinder over every type
 * discovered with JsonSerializableAttribute and keyed by short name. Deserialization adds UTC date
 * handling plus the converters for untyped values and dates.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace RenriNex.Remoting {
  public static class RemoteJsonSerializer {
    private static readonly JsonSerializerSettings settingsSer;
    private static readonly JsonSerializerSettings settingsDeser;

    public static string Serialize(object obj, Formatting formatting = Formatting.None) {
      return JsonConvert.SerializeObject(obj, formatting, settingsSer);
    }

    public static T Deserialize<T>(string json) {
      return JsonConvert.DeserializeObject<T>(json, settingsDeser);
    }

    static RemoteJsonSerializer() {
      settingsSer = new JsonSerializerSettings {
        TypeNameHandling = TypeNameHandling.Objects,
        SerializationBinder = new JsonBinder(Discoverer.Discover<JsonSerializableAttribute, string>(t => t.Name)),
      };
      // Each settings object gets its own binder, built from a separate discovery call.
      settingsDeser = new JsonSerializerSettings {
        TypeNameHandling = TypeNameHandling.Objects,
        SerializationBinder = new JsonBinder(Discoverer.Discover<JsonSerializableAttribute, string>(t => t.Name)),
        DateTimeZoneHandling = DateTimeZoneHandling.Utc,
        Converters = new JsonConverter[] {
          new RemoteJsonConverter(),
          new JavaScriptDateConverter(),
        }
      };
    }
  }
}
