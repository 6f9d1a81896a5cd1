/*
 * Restricts JSON type names to a fixed name-to-type map. Reading resolves only registered names,
 * and writing emits registered types by their short name under a fixed assembly name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace RenriNex.Remoting {
  public class JsonBinder : DefaultSerializationBinder {
    private readonly IDictionary<string, Type> types;

    public JsonBinder(IDictionary<string, Type> types) {
      this.types = types;
    }

    public override Type BindToType(string assemblyName, string typeName) {
      if (typeName != null && types.ContainsKey(typeName)) {
        return types[typeName];
      }
      // Any unregistered or null type name aborts deserialization.
      throw new JsonSerializationException(string.Format("Type '{0}' is not registered for JSON deserialization.", typeName));
    }

    public override void BindToName(Type serializedType, out string assemblyName, out string typeName) {
      if (types.Values.Contains(serializedType)) {
        assemblyName = "RenriNex";
        typeName = serializedType.Name;
        return;
      }
      // Unregistered types fall back to the default assembly-qualified naming.
      base.BindToName(serializedType, out assemblyName, out typeName);
    }
  }
}
