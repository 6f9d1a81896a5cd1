/*
 * Marks a wrapper class with the type it handles; ServerItemFactory maps objects assignable to
 * TypeObject onto that class.
 */
using System;

namespace RenriNex.Remoting.Server
{
    public class ServerInterfaceAttribute : Attribute
    {
        private readonly Type typeObject;

        public ServerInterfaceAttribute(Type typeObject)
        {
            this.typeObject = typeObject;
        }

        public Type TypeObject
        {
            get
            {
                return typeObject;
            }
        }
    }
}
