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

        /// <summary>
        /// Der Typ ohne Nullable, z. B. int für int?
        /// </summary>
        public static Type GetNonNullableType(this Type type)
        {
            return Nullable.GetUnderlyingType(type) ?? type;
        }

        /// <summary>
        /// Ein Zahlentyp (auch als Nullable); kein Typ (null) ist keiner
        /// </summary>
        public static bool IsNumeric(this Type type)
        {
            if (type == null)
            {
                return false;
            }
            switch (Type.GetTypeCode(type.GetNonNullableType()))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }
    }
}
