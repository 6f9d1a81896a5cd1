/*
 * Thin wrappers over Json.NET with default settings, so no type names or custom converters apply.
 */
using Newtonsoft.Json;

namespace RenriNex.Remoting {
  public static class JsonHelper {
    public static string SerializeObject(object value) {
      return JsonConvert.SerializeObject(value);
    }

    public static T DeserializeObject<T>(string value) {
      return JsonConvert.DeserializeObject<T>(value);
    }
  }
}
