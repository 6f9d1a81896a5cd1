using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace RenriNex.ObjectAccess
{
    /// <summary>
    /// Eigenschaften eines Typs (TypeDescriptor), je Typ einmal ermittelt
    /// </summary>
    public static class TypeHelper
    {
        private static readonly Dictionary<Type, PropertyDescriptorCollection> cache = new Dictionary<Type, PropertyDescriptorCollection>();

        public static PropertyDescriptorCollection GetCachedProperties(this Type type)
        {
            lock (cache)
            {
                if (!cache.TryGetValue(type, out var properties))
                {
                    properties = TypeDescriptor.GetProperties(type);
                    cache.Add(type, properties);
                }

                return properties;
            }
        }

        public static PropertyDescriptor GetCachedProperty(this Type type, string propertyName)
        {
            return type.GetCachedProperties().Find(propertyName, false);
        }
    }
}
