/*
 * Describes a type by the full names of its inheritance chain, set through a write-only Type
 * property.
 */
using System;
using System.Linq;

namespace RenriNex.Remoting {
  [JsonSerializable]
  public class TemplateDefinition : ReferenceDefinition {
    public string[] TypeDescription { get; set; }

    public Type Type {
      set { TypeDescription = GetTypeDescription(value); }
    }

    private string[] GetTypeDescription(Type type) {
      if (type == null) {
        return new string[0];
      }
      // Recurses up BaseType until it reaches null, so a class deriving directly from object gives
      // its own name followed by object's name.
      return new [] {type.GetFullName()}.Union(GetTypeDescription(type.BaseType)).ToArray();
    }
  }
}
