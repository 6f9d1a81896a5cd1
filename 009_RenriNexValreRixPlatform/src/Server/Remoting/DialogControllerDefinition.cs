/*
 * Serializable definition that refers to a server dialog controller only through its inherited
 * Guid.
 */
namespace RenriNex.Remoting
{
  [JsonSerializable]
  public class DialogControllerDefinition : ReferenceDefinition
  {
      public DialogControllerDefinition()
      { }
  }
}
