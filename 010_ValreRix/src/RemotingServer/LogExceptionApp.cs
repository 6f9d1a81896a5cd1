/*
 * Logs a client-side error: the request Body becomes a ClientException for
 * ServerRepository.LogException, then the socket closes with code 0.
 */
using System;
using System.Diagnostics;

namespace RenriNex.Remoting.Server
{
    public class ClientException : Exception
    {
        public ClientException(string message)
            : base(message)
        {
        }
    }

    public class LogExceptionApp : IApp
    {
        public void CreateTabSession(ISocketServerSession session, InitCommand initCommand)
        {
            // Without a debugger attached, Args["Token"] must parse to AppToken.Guid, else the
            // session closes with 3002.
            if (!Debugger.IsAttached && Guid.Parse(initCommand.Args["Token"]) != AppToken.Guid)
            {
                session.Close(3002, "Keine gültige Authentifizierung");
                return;
            }
            ServerRepository.LogException(new ClientException(initCommand.Body));
            session.Close(0, "");
        }

        public void CloseAll(int closeCode, string message)
        {
        }
    }
}
