/*
 * Base serializable shape identifying a remote object by its Guid.
 */
using System;

namespace RenriNex.Remoting {
  [JsonSerializable]
  public class ReferenceDefinition {
    public Guid Guid { get; set; }
  }
}
