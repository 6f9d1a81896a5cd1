/*
 * Serializable link reference that carries the target URL and whether it opens in a new tab.
 */
namespace RenriNex.Remoting
{
  [JsonSerializable]
  public class LinkDeclarationDefinition : ReferenceDefinition
  {
    public bool NewTab { get; set; }
    public string Url { get; set; }

    public LinkDeclarationDefinition()
    { }
  }
}
