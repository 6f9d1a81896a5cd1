/*
 * A subclass instance assigned through the write-only Instance supplies the assemblies that
 * AllAssemblies returns. It must be assigned before AllAssemblies is read.
 */
using System.Collections.Generic;
using System.Reflection;

namespace RenriNex.Discovering
{
    public abstract class AssembliesProvider
    {
        private static AssembliesProvider instance;

        protected abstract IEnumerable<Assembly> GetAllAssemblies();

        public static AssembliesProvider Instance
        {
            set => instance = value;
        }

        public static IEnumerable<Assembly> AllAssemblies => instance.GetAllAssemblies();
    }
}
