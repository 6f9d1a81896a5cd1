/*
 * Exposes an ICommand remotely; its definition carries only the Guid, and Execute resolves an
 * optional parameter definition through the repository.
 */
using System;
using System.Windows.Input;

namespace RenriNex.Remoting.Server
{
    [ServerInterface(typeof(ICommand))]
    public class ServerCommand : ServerReference
    {
        private readonly ICommand command;

        public ServerCommand(ServerRepository repository, ICommand command, FetchingHint hint)
            : base(repository, command)
        {
            this.command = command;
        }

        public override ReferenceDefinition GetDefinition()
        {
            return new CommandDefinition
            {
                Guid = Guid
            };
        }

        [RemoteMethod(IfUserReachable = true)]
        public void Execute(ReferenceDefinition definition)
        {
            // A null definition passes null; otherwise the Guid must map to a ServerReference,
            // whose Object becomes the parameter.
            command.Execute(definition != null ? (Repository[definition.Guid] as ServerReference).Object : null);
        }
    }
}
