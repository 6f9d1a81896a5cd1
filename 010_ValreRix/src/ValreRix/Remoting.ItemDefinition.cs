/*
 * Data shape for a serialized item: property values, implemented interface references, and the
 * property names fetched.
 */
using System.Collections.Generic;

namespace RenriNex.Remoting {
  [JsonSerializable]
  public class ItemDefinition : TemplateDefinition {
    public Dictionary<string, object> Values { get; set; }
    public List<ReferenceDefinition> Interfaces { get; set; }
    public string[] PropertyNamesFetched { get; set; }
  }
}
