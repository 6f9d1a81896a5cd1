using System.Collections.Generic;
using System.Linq;

namespace System
{
    public static class EnumHelper
    {
        public static bool IsEnumOrNullableEnum(this Type type)
        {
            return (Nullable.GetUnderlyingType(type) ?? type).IsEnum;
        }

        /// <summary>
        /// Die Werte eines Enum-Typs; bei einem Nullable-Enum zuerst null
        /// </summary>
        public static IEnumerable<Enum> GetEnumValues2(this Type type)
        {
            var underlying = Nullable.GetUnderlyingType(type);
            var values = Enum.GetValues(underlying ?? type).Cast<Enum>();
            return underlying != null ? new Enum[] { null }.Concat(values) : values;
        }
    }
}
