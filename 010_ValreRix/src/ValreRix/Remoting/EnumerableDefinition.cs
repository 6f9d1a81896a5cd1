/*
 * Serializable reference to a sequence, carrying its items plus list and fetch flags.
 */
namespace RenriNex.Remoting {
  [JsonSerializable]
  public class EnumerableDefinition : ReferenceDefinition {
    public bool IsList { get; set; }
    public bool IsFetched { get; set; }
    public object[] Items { get; set; }
  }
}
