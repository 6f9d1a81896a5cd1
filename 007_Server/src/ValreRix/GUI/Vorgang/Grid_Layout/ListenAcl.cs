/*
 * Declares abstract flags, exposed to remote clients, saying whether lists may be exported and
 * changed.
 */
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
    public abstract class ListenAcl
    {
        [Remote]
        public abstract bool AclExportieren { get; }
        [Remote]
        public abstract bool AclAendern { get; }
    }
}
