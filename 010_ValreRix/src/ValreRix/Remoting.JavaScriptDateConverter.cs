/*
 * Converts DateTime values to and from ISO-formatted JSON, returning them as local time when read
 * and marking them as local when written.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RenriNex.Remoting {
  public class JavaScriptDateConverter : DateTimeConverterBase {
    private readonly IsoDateTimeConverter isoConverter = new IsoDateTimeConverter();

    public override bool CanConvert(Type objectType) {
      if (objectType == typeof(DateTime)) {
        return true;
      }
      return false;
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
      try {
        var dateTime = (DateTime?)isoConverter.ReadJson(reader, objectType, existingValue, serializer);
        return dateTime.HasValue ? dateTime.Value.ToLocalTime() : (DateTime?)null;
      }
      catch (FormatException) {
        // Date text that cannot be parsed yields DateTime.MinValue instead of an error.
        return DateTime.MinValue;
      }
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
      if (value is DateTime) {
        // Relabels the kind as Local without shifting the clock time, so the written ISO string
        // carries the local offset.
        value = DateTime.SpecifyKind((DateTime)value, DateTimeKind.Local);
      }
      isoConverter.WriteJson(writer, value, serializer);
    }
  }
}
