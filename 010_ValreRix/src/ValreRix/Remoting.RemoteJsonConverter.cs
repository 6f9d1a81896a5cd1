/*
 * Deserializes values declared as object or object[] into plain CLR shapes. Scalars become their
 * raw value, JSON objects without a $type become string-keyed dictionaries, and arrays become
 * object arrays. Objects that carry a $type go through the serializer's own type handling. Writing
 * is not supported.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RenriNex.Remoting {
  public class RemoteJsonConverter : JsonConverter {
    public override bool CanConvert(Type objectType) {
      if (objectType == typeof(object)) {
        return true;
      }
      if (objectType == typeof(object[])) {
        return true;
      }
      return false;
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
      if (objectType == typeof(object)) {
        var jToken = JToken.Load(reader);
        if (jToken is JValue) {
          return ((JValue)jToken).Value;
        }
        if (jToken is JObject) {
          if (jToken["$type"] != null) {
            // A $type marker names a registered type, so the serializer's binder resolves it.
            return serializer.Deserialize(jToken.CreateReader());
          }
          var dict = new Dictionary<string, object>();
          // Dictionary values are declared as object, so nested members come back through this
          // converter when it is registered on the serializer.
          serializer.Populate(jToken.CreateReader(), dict);
          return dict;
        }
        if (jToken is JArray) {
          var list = new List<object>();
          serializer.Populate(jToken.CreateReader(), list);
          return list.ToArray();
        }
        throw new NotImplementedException();
      }
      if (objectType == typeof(object[])) {
        var jToken = JToken.Load(reader);
        // A JSON null yields a null array rather than an empty one.
        if (jToken.Type != JTokenType.Null) {
          var list = new List<object>();
          serializer.Populate(jToken.CreateReader(), list);
          return list.ToArray();
        }
        return null;
      }
      throw new NotSupportedException();
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
      throw new NotImplementedException();
    }
  }
}
