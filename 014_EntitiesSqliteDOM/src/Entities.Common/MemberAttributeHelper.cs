/*
 * Finds custom attributes on reflection members and caches the results. Single-attribute lookups
 * are cached per attribute type and member, and the aggregated custom member property attributes
 * are cached per type. FindAllCustomMemberPropertyAttributes combines the type-level attributes
 * from FindAllAttributes with the first matching attribute on each declared public instance
 * property from FindAttribute. It then writes that property's name into the attribute. Both caches
 * are static dictionaries that are filled on the first lookup and never cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RenriNex.Entities
{
   /// <summary>
   /// Statische Hilfsmethoden für Attribute an Typen.
   /// </summary>
   public static class MemberAttributeHelper
   {
      /// <summary>
      /// Cache key for attDict. Two keys are equal only when both the attribute type and the member
      /// are equal, and the hash combines both hashes by XOR.
      /// </summary>
      private class TypeMemberInfo
      {
         private readonly Type type;
         private readonly MemberInfo memberInfo;

         public TypeMemberInfo(Type type, MemberInfo memberInfo)
         {
            this.type = type;
            this.memberInfo = memberInfo;
         }

         public override bool Equals(object obj)
         {
            if (obj == null || !(obj is TypeMemberInfo))
               return false;
            return type.Equals((obj as TypeMemberInfo).type) && memberInfo.Equals((obj as TypeMemberInfo).memberInfo);
         }

         public override int GetHashCode()
         {
            return type.GetHashCode() ^ memberInfo.GetHashCode();
         }
      }

      /// <summary>
      /// Holds misses as well as hits: when a member has no matching attribute, default(T) is
      /// stored, so later calls return null without reflecting again.
      /// </summary>
      private static Dictionary<TypeMemberInfo, object> attDict = new Dictionary<TypeMemberInfo, object>();

      /// <summary>
      /// Returns only the first attribute of type T declared directly on the member (inherit is
      /// false), or default(T) when there is none. The same instance is returned from the cache on
      /// every later call.
      /// </summary>
      public static T FindAttribute<T>(MemberInfo memberInfo)
      {
         var typeMemberInfo = new TypeMemberInfo(typeof(T), memberInfo);
         if (attDict.ContainsKey(typeMemberInfo))
            return (T)attDict[typeMemberInfo];
         var atts = memberInfo.GetCustomAttributes(typeof(T), false);
         // Attribute order from GetCustomAttributes decides which one wins when the member carries
         // several.
         T result = atts.Length != 0 ? (T)atts[0] : default(T);
         attDict.Add(typeMemberInfo, result);
         return result;
      }

      /// <summary>
      /// Not cached, and returns an empty array rather than null when the member has no matching
      /// attribute.
      /// </summary>
      public static T[] FindAllAttributes<T>(MemberInfo memberInfo)
      {
         var attsList = new List<T>();
         foreach (var att in memberInfo.GetCustomAttributes(typeof(T), false))
            attsList.Add((T)att);
         return attsList.ToArray();
      }

      /// <summary>
      /// Collects declared public and non-public instance properties for each level of the
      /// hierarchy, recursing through BaseType until it is null. Union drops duplicate PropertyInfo
      /// objects, and private properties of base classes are included.
      /// </summary>
      public static IEnumerable<PropertyInfo> GetPropertiesIncludingNonPublic(this Type type)
      {
         var result = type.GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
         return type.BaseType == null ? result : result.Union(type.BaseType.GetPropertiesIncludingNonPublic());
      }

      private static Dictionary<Type, ICustomMemberPropertyAttribute[]> customMemberPropertyAttDict = new Dictionary<Type, ICustomMemberPropertyAttribute[]>();

      /// <summary>
      /// Only properties declared directly on the type are scanned, so attributes on inherited
      /// properties are not part of the result for a subclass. The result array is cached per type.
      /// </summary>
      public static ICustomMemberPropertyAttribute[] FindAllCustomMemberPropertyAttributes(Type type)
      {
         if (customMemberPropertyAttDict.ContainsKey(type))
            return customMemberPropertyAttDict[type];
         var atts = new List<ICustomMemberPropertyAttribute>();
         atts.AddRange(MemberAttributeHelper.FindAllAttributes<ICustomMemberPropertyAttribute>(type));
         foreach (var propInfo in type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
         {
            var att = MemberAttributeHelper.FindAttribute<ICustomMemberPropertyAttribute>(propInfo);
            if (att != null)
            {
               // The attribute object comes from the FindAttribute cache, so setting PropName
               // changes that shared cached instance.
               att.PropName = propInfo.Name;
               atts.Add(att);
            }
         }
         var result = atts.ToArray();
         customMemberPropertyAttDict.Add(type, result);
         return result;
      }
   }
}
