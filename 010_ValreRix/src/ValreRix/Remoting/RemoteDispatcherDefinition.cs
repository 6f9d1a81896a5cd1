/*
 * Serializable reference to a dispatcher, identified by its inherited Guid.
 */
namespace RenriNex.Remoting {
  [JsonSerializable]
  public class RemoteDispatcherDefinition : ReferenceDefinition {
  }
}
