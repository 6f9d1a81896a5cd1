using System;
using System.Collections.Generic;
using System.Reflection;

namespace RenriNex.Discovering
{
    /// <summary>
    /// Liefert die in die AppDomain geladenen Assemblies (.NET Framework)
    /// </summary>
    public class DotNetAssembliesProvider : AssembliesProvider
    {
        protected override IEnumerable<Assembly> GetAllAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }
    }
}
