/*
 * Serializable definition that refers to a server upload only through its inherited Guid.
 */
namespace RenriNex.Remoting
{
  [JsonSerializable]
  public class UploadDefinition : ReferenceDefinition
  {
    public UploadDefinition()
    { }
  }
}
