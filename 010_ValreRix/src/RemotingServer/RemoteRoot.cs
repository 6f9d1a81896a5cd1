/*
 * Wraps a plain object as a remote root; the factory builds a new one from its delegate on each
 * Create call.
 */
using System;
using System.Collections.Generic;

namespace RenriNex.Remoting.Server
{
    public class RemoteRoot : IRemoteRoot
    {
        private readonly object obj;

        public RemoteRoot(object obj)
        {
            this.obj = obj;
        }

        public object Object {
            get 
            {
                return this.obj;
            }
        }

        public void Init()
        {
        }
    }

    public class RemoteRootFactory : IRemoteRootFactory
    {
        readonly Func<object> rootFactory;

        public RemoteRootFactory(Func<object> rootFactory)
        {
            this.rootFactory = rootFactory;
        }

        /// <summary>
        /// The message queue and args are not used.
        /// </summary>
        public IRemoteRoot Create(MessageQueue messageQueue, Dictionary<string, string> args)
        {
            return new RemoteRoot(this.rootFactory());
        }

        public event EventHandler LogoutRequested
        {
            // Empty accessors: subscriptions are discarded and the event is never raised.
            add {}
            remove {}
        }
    }
}
