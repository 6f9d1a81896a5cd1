/*
 * Serializable reference to a command, identified only by its inherited Guid.
 */
namespace RenriNex.Remoting {
  [JsonSerializable]
  public class CommandDefinition : ReferenceDefinition {
  }
}
