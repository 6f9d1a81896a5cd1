/*
 * Serializable definition that refers to a server history only through its inherited Guid.
 */
namespace RenriNex.Remoting
{
  [JsonSerializable]
  public class HistoryDefinition : ReferenceDefinition
  {
    public HistoryDefinition()
    { }
  }
}
