/*
 * Builds ServerItem wrappers by matching each object against every discovered class marked with
 * ServerInterface. The type map is filled once at construction, and Create instantiates one
 * wrapper per interface type the object is assignable to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RenriNex.Remoting.Server
{
    public class ServerItemFactory
    {
        readonly ServerRepository repository;

        readonly Dictionary<Type, Type> typesInterface = new Dictionary<Type, Type>();

        public ServerItemFactory(ServerRepository repository)
        {
            this.repository = repository;

            Type[] types = Discoverer.Discover<ServerInterfaceAttribute>().Where(type => AttributeHelper.FindAttribute<ServerInterfaceAttribute>(type) != null).ToArray();

            foreach (Type type in types)
            {
                ServerInterfaceAttribute attr = AttributeHelper.FindAttribute<ServerInterfaceAttribute>(type);
                // Two classes naming the same type make Dictionary.Add throw, aborting
                // construction.
                typesInterface.Add(attr.TypeObject, type);
            }
        }

        public ServerRepository Repository
        {
            get
            {
                return repository;
            }
        }

        public ServerItem Create(Object obj, FetchingHint hint = null)
        {
            // obj must not be null; each marked class needs a public constructor taking
            // ServerRepository, its interface type and FetchingHint, or GetConstructor returns
            // null.
            List<ServerReference> references =
              (from t in typesInterface.Keys
               where t.IsAssignableFrom(obj.GetType())
               let c = typesInterface[t]
               select (ServerReference)c.GetConstructor(new Type[] { typeof(ServerRepository), t, typeof(FetchingHint) }).Invoke(new object[] { repository, obj, hint })).ToList();

            return new ServerItem(repository, obj, references, hint);
        }
    }
}
