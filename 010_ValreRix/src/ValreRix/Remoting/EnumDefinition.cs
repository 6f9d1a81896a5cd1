/*
 * Carries an enum value as its type's short name and its member text, restored through a static
 * registry of enum types.
 */
using System;
using System.Collections.Generic;

namespace RenriNex.Remoting {
  [JsonSerializable]
  public class EnumDefinition : IValueDefinition {
    public string Type { get; set; }
    public string Value { get; set; }

    public object GetValue() {
      // Fails if the type name was never registered through RegisterEnumType.
      return Enum.Parse(enumTypes[Type], Value);
    }

    private static readonly Dictionary<string, Type> enumTypes = new Dictionary<string, Type>();

    public static void RegisterEnumType(Type type) {
      // Registering two enums with the same short name throws, because names are dictionary keys.
      enumTypes.Add(type.Name, type);
    }

    public static EnumDefinition CreateDefinition(object value, Type type) {
      if (type == typeof(object) && value.GetType().IsEnum || type != typeof(object) && type.IsEnum) {
        return new EnumDefinition {
          Type = value.GetType().Name,
          Value = value.ToString(),
        };
      }
      return null;
    }
  }
}
