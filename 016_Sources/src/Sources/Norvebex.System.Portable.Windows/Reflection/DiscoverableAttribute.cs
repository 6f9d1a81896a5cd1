/*
 * Assembly-level attribute that may be repeated. It names a type, and Discoverer searches this
 * assembly only when the type it is looking for matches that name.
 */
using System;

namespace System.Reflection
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DiscoverableAttribute : Attribute
    {
        private readonly Type type;

        public DiscoverableAttribute(Type type)
        {
            this.type = type;
        }

        public Type Type => type;
    }
}
