/*
 * Exposes a link declaration to the client as a definition that carries its URL and new-tab flag
 * along with the Guid.
 */
using RenriNex.ViewModels;
using System;

namespace RenriNex.Remoting.Server
{
  [ServerInterface(typeof(ILinkDeclaration))]
  public class ServerLinkDeclaration : ServerReference
  {
    private readonly ILinkDeclaration declaration;

    public ServerLinkDeclaration(ServerRepository repository, ILinkDeclaration declaration, FetchingHint hint)
        : base(repository, declaration)
    {
      this.declaration = declaration;
    }

    public override ReferenceDefinition GetDefinition()
    {
      // Values are read on each call, so every definition reflects the declaration's current
      // state.
      return new LinkDeclarationDefinition { Guid = Guid, NewTab = declaration.NewTab, Url = declaration.Url };
    }
  }
}
