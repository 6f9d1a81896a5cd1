/*
 * Encodes a value of a fixed set of simple types as two strings, a full type name and an
 * invariant-culture text, and decodes it back. CanCreateDefinition judges support by the runtime
 * type when the declared type is object, and by the declared type otherwise. CreateDefinition
 * records that type and formats the value with GetValueString, and GetValue parses the text by
 * matching the type name. Nullable and non-nullable forms share the same parsing.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace RenriNex.Remoting {
  [JsonSerializable]
  public class PrimitiveValueDefinition : IValueDefinition {
    public string TypeString { get; set; }
    public string ValueString { get; set; }

    /// <summary>
    /// Types outside this list get no definition, and a TypeString naming none of them makes
    /// GetValue throw.
    /// </summary>
    private static readonly Type[] typesImmutable = {
      typeof (string),
      typeof (int),
      typeof (int?),
      typeof (bool),
      typeof (bool?),
      typeof (decimal),
      typeof (decimal?),
      typeof (double),
      typeof (double?),
      typeof(DateTime),
      typeof(DateTime?),
      typeof(Thickness),
    };

    public object GetValue() {
      // The type lookup runs before the empty check, so an unknown TypeString throws even when the
      // value is empty.
      var type = typesImmutable.First(t => t.GetFullName() == TypeString);
      // Empty or whitespace text decodes to null for every type, including string, so an encoded
      // empty string comes back as null.
      if (string.IsNullOrWhiteSpace(ValueString)) {
        return null;
      }
      if (TypeString == typeof(string).GetFullName()) {
        return ValueString;
      }
      if (TypeString == typeof(int).GetFullName() || TypeString == typeof(int?).GetFullName()) {
        int value;
        // Integer text that cannot be parsed yields 0 rather than an error, unlike the other
        // numeric types.
        return Int32.TryParse(ValueString, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
      }
      if (TypeString == typeof(bool).GetFullName() || TypeString == typeof(bool?).GetFullName()) {
        return bool.Parse(ValueString);
      }
      if (TypeString == typeof(decimal).GetFullName() || TypeString == typeof(decimal?).GetFullName()) {
        return decimal.Parse(ValueString, CultureInfo.InvariantCulture);
      }
      if (TypeString == typeof(double).GetFullName() || TypeString == typeof(double?).GetFullName()) {
        return double.Parse(ValueString, CultureInfo.InvariantCulture);
      }
      if (TypeString == typeof(DateTime).GetFullName() || TypeString == typeof(DateTime?).GetFullName()) {
        return DateTime.Parse(ValueString, CultureInfo.InvariantCulture);
      }
      if (TypeString == typeof(Thickness).GetFullName()) {
        return new ThicknessConverter().ConvertFromInvariantString(ValueString);
      }
      throw new NotImplementedException();
    }

    public static bool CanCreateDefinition(object obj, Type type) {
      return type == typeof(object) ? typesImmutable.Contains(obj.GetType()) : typesImmutable.Contains(type);
    }

    public static PrimitiveValueDefinition CreateDefinition(object obj, Type type) {
      if (CanCreateDefinition(obj, type)) {
        if (type == typeof(object)) {
          // Records the runtime type, so a boxed int declared as object is tagged as int.
          type = obj.GetType();
        }
        return new PrimitiveValueDefinition {
          TypeString = type.GetFullName(),
          ValueString = GetValueString(obj)
        };
      }
      return null;
    }

    private static string GetValueString(object value) {
      // Null encodes as the empty string, which GetValue turns back into null.
      if (value == null) {
        return string.Empty;
      }
      if (value.GetType() == typeof(string)) {
        return (string)value;
      }
      if (value.GetType() == typeof(int) || value.GetType() == typeof(int?)) {
        return ((int)value).ToString(CultureInfo.InvariantCulture);
      }
      if (value.GetType() == typeof(bool) || value.GetType() == typeof(bool?)) {
        return ((bool)value).ToString(CultureInfo.InvariantCulture);
      }
      if (value.GetType() == typeof(decimal) || value.GetType() == typeof(decimal?)) {
        return ((decimal)value).ToString(CultureInfo.InvariantCulture);
      }
      if (value.GetType() == typeof(double) || value.GetType() == typeof(double?)) {
        return ((double)value).ToString(CultureInfo.InvariantCulture);
      }
      if (value.GetType() == typeof(DateTime) || value.GetType() == typeof(DateTime?)) {
        // Invariant culture gives a fixed month/day/year text, which GetValue reads back with the
        // same culture.
        return ((DateTime)value).ToString(CultureInfo.InvariantCulture);
      }
      if (value.GetType() == typeof(Thickness)) {
        return ((Thickness)value).ToString();
      }
      throw new NotImplementedException();
    }
  }
}
