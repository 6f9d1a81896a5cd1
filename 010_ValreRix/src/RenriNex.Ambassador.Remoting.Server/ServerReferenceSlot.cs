/*
 * Holds one ServerReference for a referer and keeps registration in step: assigning Value
 * deregisters the referer from the old reference and registers it with the new one.
 */
using System;
namespace RenriNex.Remoting.Server
{
    public class ServerReferenceSlot
    {
        private readonly object referer;
        private ServerReference reference;

        public ServerReferenceSlot(object referer)
        {
            this.referer = referer;
        }

        public ServerReference Reference
        {
            get
            {
                return reference;
            }
        }

        public IDefinitionProvider Value
        {
            get
            {
                return reference;
            }
            set
            {
                // de-register as referer
                reference.Safe(r => r.RemoveReferer(referer));

                // Providers that are not ServerReference, such as ServerNull, are stored as null.
                reference = value as ServerReference;

                // register as referer
                reference.Safe(r => r.AddReferer(referer));
            }
        }
    }
}
