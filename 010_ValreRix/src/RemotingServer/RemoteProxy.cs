/*
 * Turns any method call on a dynamic reference into a MethodCall sent through the repository with
 * the target's Guid and runtime type.
 */
using System;
using System.Dynamic;

namespace RenriNex.Remoting.Server
{
    public class RemoteProxy : DynamicObject
    {
        private readonly ServerRepository repository;
        private readonly IRemoteObject obj;

        public RemoteProxy(IRemoteObject obj, ServerRepository repository)
        {
            this.obj = obj;
            this.repository = repository;
        }

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            repository.Send(new MethodCall(binder.Name, this.obj.Guid)
            {
                Args = args,
                DeclaringType = obj.Object.GetType(),
            });
            // Returning true with a null result means every dynamic method call succeeds and
            // yields null.
            result = null;
            return true;
        }
    }
}
