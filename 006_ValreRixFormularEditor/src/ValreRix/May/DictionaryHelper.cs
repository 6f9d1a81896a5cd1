/*
 * Converts between objects and string dictionaries through their writable component-model
 * properties, with property names made key-safe by ReplaceUmlaute. ToObject and To build a new
 * instance and set properties from matching keys. AddObject writes an object's non-null property
 * values as strings, and RemoveType deletes a type's keys. Values are written with ToString and
 * read back by ConvertValueFromString.
 */
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using System;

namespace System
{
    public static class DictionaryHelper
    {
        public static T To<T>(this Dictionary<string,string> dict)
        {
            return (T)dict.ToObject(typeof(T));
        }

        public static object ToObject(this Dictionary<string,string> dict, Type type)
        {
            // The type needs a public parameterless constructor. Properties without a key, or
            // whose value is null, keep their default.
            var obj = Activator.CreateInstance(type);
            var properties = TypeDescriptor
                .GetProperties(obj)
                .Cast<PropertyDescriptor>()
                .Where(pd => !pd.IsReadOnly);
            foreach (var property in properties)
            {
                // Example: a property named Größe is looked up under the key Groesse.
                var safeKey = property.Name.ReplaceUmlaute();
                if (dict.ContainsKey(safeKey))
                {
                    var itemValueString = dict[safeKey];
                    if (itemValueString != null)
                    {
                        property.SetValue(obj, ConvertValueFromString(itemValueString, property.PropertyType));
                    }
                    
                }
            }
            return obj;
        }

        public static Dictionary<string, string> AddObject(this Dictionary<string, string> dict, object obj)
        {
            var properties = TypeDescriptor
                .GetProperties(obj)
                .Cast<PropertyDescriptor>()
                .Where(pd => !pd.IsReadOnly && pd.GetValue(obj) != null);
            foreach (var property in properties)
            {
                // Dictionary.Add throws if the key already exists, including a key left by an
                // earlier AddObject of an object that shares a property name.
                dict.Add(property.Name.ReplaceUmlaute(), ConvertValueToString(property.GetValue(obj)));
            }
            return dict;
        }

        public static Dictionary<string, string> RemoveType(this Dictionary<string, string> dict, Type type)
        {
            // Works from the type alone, so no instance is needed; keys that are absent are
            // ignored.
            var properties = TypeDescriptor
                .GetProperties(type)
                .Cast<PropertyDescriptor>()
                .Where(pd => !pd.IsReadOnly);
            foreach (var property in properties)
            {
                var safeKey = property.Name.ReplaceUmlaute();
                if (dict.ContainsKey(safeKey))
                {
                    dict.Remove(safeKey);
                }
            }
             
            return dict;
        }

        private static string ConvertValueToString(object value)
        {
            return value.ToString();
        }


        private static object ConvertValueFromString(string s, Type type)
        {
            // Only string, nullable int and bool are parsed directly; "True" becomes true, and
            // "42" becomes 42 for an int? property. Unparsable text throws FormatException. Any
            // other type needs a public constructor taking one string, otherwise
            // NotImplementedException is thrown.
            if(type == typeof(string))
            {
                return s;
            }
            else if(type == typeof(int?))
            {
                return int.Parse(s);
            }
            else if(type == typeof(bool))
            {
                return bool.Parse(s);
            }
            else if(type.GetConstructor(new Type[] { typeof(string) }) != null)
            {
                return type.GetConstructor(new Type[] { typeof(string) }).Invoke(new object[] { s });
            }
            throw new NotImplementedException();
        }
    }
}
