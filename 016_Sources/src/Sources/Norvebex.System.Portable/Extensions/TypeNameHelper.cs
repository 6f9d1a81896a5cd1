using System.Linq;

namespace System
{
    public static class TypeNameHelper
    {
        /// <summary>
        /// Voller Typname in C#-Schreibweise, auch für generische Typen (z.B. System.Nullable&lt;System.Int32&gt;)
        /// </summary>
        public static string GetFullName(this Type type)
        {
            var name = type.IsNested ? type.DeclaringType.GetFullName() + "." + type.Name : type.Namespace + "." + type.Name;
            if (!type.IsGenericType)
            {
                return name;
            }

            var index = name.IndexOf('`');
            return (index < 0 ? name : name.Substring(0, index)) + "<" + string.Join(",", type.GetGenericArguments().Select(GetFullName)) + ">";
        }
    }
}
