/*
 * Forwards method calls for one remote object to the repository as MethodCall messages carrying
 * the object's Guid and the runtime type of its wrapped Object; nothing is returned.
 */
using System;

namespace RenriNex.Remoting.Server
{
    public class RemotePortableProxy
    {
        private readonly ServerRepository repository;
        private readonly IRemoteObject obj;

        public RemotePortableProxy(IRemoteObject obj, ServerRepository repository)
        {
            this.obj = obj;
            this.repository = repository;
        }

        /// <summary>
        /// The whole array goes as one argument; Invoke("m", arr) would spread arr into separate
        /// arguments.
        /// </summary>
        public void InvokeArrayArg(string methodName, object[] arg1)
        {
            repository.Send(new MethodCall(methodName, this.obj.Guid) 
            {
                Args = new object[] { arg1},
                DeclaringType = obj.Object.GetType()
            });
        }

        public void Invoke(string methodName, params object[] args)
        {
            repository.Send(new MethodCall(methodName, this.obj.Guid)
            {
                Args = args,
                DeclaringType = obj.Object.GetType() 
            });
        }
    }
}
