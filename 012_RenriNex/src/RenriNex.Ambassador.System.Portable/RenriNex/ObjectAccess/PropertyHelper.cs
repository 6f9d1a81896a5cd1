/*
 * Extension methods for reading, writing and describing properties by name, resolved through
 * TypeDescriptor so that custom type descriptors are honoured. Further helpers use reflection to
 * find conventionally named members on the object, in order to get candidate values, create or
 * delete values, and get or set a maximum length. They fall back to defaults when those members
 * are missing. The expression overloads convert a lambda to a property name and forward to the
 * string versions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace RenriNex.ObjectAccess
{
    /// <summary>
    /// Helfermethode für die Arbeit mit Eigenschaften
    /// Kapselt auch den Zugriff auf die Moduleigenschaften der Businesslayerschicht für die anderen Schichten
    /// </summary>
    public static class PropertyHelper
    {
        public static IEnumerable<string> GetPropertyNames(this object obj)
        {
            return TypeDescriptor.GetProperties(obj).Cast<PropertyDescriptor>().Select(descriptor => descriptor.Name);
        }

        /// <summary>
        /// obj is not used; only the expression decides the name.
        /// </summary>
        public static string GetPropertyName<T>(this T obj, Expression<Func<T, object>> expression)
        {
            return expression.GetPropertyName();
        }

        public static bool IsPropertyReadOnly<T, S>(this T obj, Expression<Func<T, S>> expression)
        {
            return obj.IsPropertyReadOnly(expression.GetPropertyName());
        }

        public static bool IsPropertyReadOnly(this object obj, string propertyName)
        {
            var dependencyProperty = TypeDescriptor.GetProperties(obj).Find(propertyName, false);
            // An unknown property name counts as read-only.
            return dependencyProperty != null ? dependencyProperty.IsReadOnly : true;
        }

        public static S GetPropertyValue<T, S>(this T obj, Expression<Func<T, S>> expression)
        {
            return obj.GetPropertyValue<S>(expression.GetPropertyName());
        }

	    public static T GetPropertyValue<T>(this object obj, string propertyName)
	    {
		    // Find matches the name case-sensitively, since its ignoreCase argument is false.
		    return (T) TypeDescriptor.GetProperties(obj).Find(propertyName, false).GetValue(obj);
	    }

        public static object GetPropertyValue(this object obj, string propertyName)
        {
			return TypeDescriptor.GetProperties(obj).Find(propertyName, false).GetValue(obj);
        }

        public static void SetPropertyValue<T, S>(this T obj, Expression<Func<T, S>> expression, S value)
        {
            obj.SetPropertyValue<S>(expression.GetPropertyName(), value);
        }

        public static void SetPropertyValue<T>(this object obj, string propertyName, T value)
        {
            TypeDescriptor.GetProperties(obj).Find(propertyName, false).SetValue(obj, value);
        }

        public static void SetPropertyValue(this object obj, string propertyName, object value)
        {
            TypeDescriptor.GetProperties(obj).Find(propertyName, false).SetValue(obj, value);
        }

        public static Type GetPropertyType<T, S>(this T obj, Expression<Func<T, S>> expression)
        {
            return obj.GetPropertyType(expression.GetPropertyName());
        }

        public static Type GetPropertyType(this object obj, string propertyName)
        {
            // An unknown name yields null.
            var feld = TypeDescriptor.GetProperties(obj).Find(propertyName, false);

            if (feld != null)
            {
                return feld.PropertyType;
            }

	        return null;
        }

        public static IEnumerable<S> GetPropertyCandidates<T, S>(this T obj, Expression<Func<T, S>> expression)
        {
            return obj.GetPropertyCandidates<S>(expression.GetPropertyName());
        }

        public static IEnumerable<T> GetPropertyCandidates<T>(this object obj, string propertyName)
        {
            // For property "Color" this first tries a public property "ColorCandidates", then a
            // public method "GetCandidates" called with "Color". It returns an empty array when
            // neither exists.
            var pi = obj.GetType().GetProperty(propertyName + "Candidates");

            if (pi != null)
            {
                // The result is cast to IEnumerable<T>, so the member must return a sequence of
                // that element type.
                return (IEnumerable<T>) pi.GetValue(obj, null);
            }

            var mi = obj.GetType().GetMethod("GetCandidates");

            if (mi != null)
            {
                return (IEnumerable<T>) mi.Invoke(obj, new object[] {propertyName });
            }

            return new T[0];
        }

        public static S CreateNewPropertyValue<T, S>(this T obj, Expression<Func<T, S>> expression)
        {
            return obj.CreateNewPropertyValue<S>(expression.GetPropertyName());
        }

        public static T CreateNewPropertyValue<T>(this object obj, string propertyName)
        {
            // For "Address" the first choice is a public parameterless "CreateAddress" method. The
            // second is a "CreateNewPropertyValue" method given the property's type. With neither,
            // NotImplementedException names the missing method.
            var methodName1 = "Create" + propertyName;
            var mi1 = obj.GetType().GetMethod(methodName1);
            if (mi1 != null)
            {
                return (T)mi1.Invoke(obj, null);
            }

            var mi2 = obj.GetType().GetMethod("CreateNewPropertyValue");
            if (mi2 != null)
            {
                return (T)mi2.Invoke(obj, new object[] { obj.GetPropertyType(propertyName) });
            }

            throw new NotImplementedException(methodName1 + " nicht implementiert in " + obj.GetType());
        }

        /// <summary>
        /// The property name itself is passed on as the value to delete.
        /// </summary>
        public static void DeletePropertyValue<T>(this T obj, Expression<Func<T, object>> expression)
        {
            obj.DeletePropertyValue(expression.GetPropertyName());
        }

        /// <summary>
        /// Invokes a public "DeletePropertyValue" method on the object with the value, and does
        /// nothing if the type has none.
        /// </summary>
        public static void DeletePropertyValue(this object obj, object value)
        {
            var methodName1 = "DeletePropertyValue";
            // Type.GetMethod by name alone throws AmbiguousMatchException when the type has
            // several overloads with that name, as do the other name-only lookups here.
            var mi1 = obj.GetType().GetMethod(methodName1);
            if (mi1 != null)
            {
                mi1.Invoke(obj, new object[] { value });
            }
        }

        public static IDisposable AddPropertyChangedEventHandler<T, S>(this T obj, Expression<Func<T, S>> expression, EventHandler eventHandler)
        {
            return obj.AddPropertyChangedEventHandler(expression.GetPropertyName(), eventHandler);
        }

    	/// <summary>
    	/// Disposing the returned object removes the subscription.
    	/// </summary>
    	public static IDisposable AddPropertyChangedEventHandler(this object obj, string propertyName, EventHandler eventHandler)
    	{
            return new PropertyChangedEventHandlerInstance(obj, propertyName, eventHandler);
    	}

		/// <summary>
		/// Maximale Länge für strings prüfen
		/// </summary>
    	public static int GetPropertyMaxLength<T>(this T obj, Expression<Func<T, string>> expression)
    	{
            return obj.GetPropertyMaxLength(expression.GetPropertyName());
    	}

        public static int GetPropertyMaxLength(this object obj, string propertyName)
        {
		    // Without a public "GetMaxLength" method the limit is 32 * 1024 = 32768. Otherwise
		    // that method is called with the property name and its result is cast to int.
		    MethodBase mi = obj.GetType().GetMethod("GetMaxLength");
		    if (mi == null)
			    return 32 * 1024;

		    return (int) mi.Invoke(obj, new object[] { propertyName });
	    }

        public static void SetPropertyMaxLength(this object obj, string propertyName, int maxLength)
        {
		    // Without a public "SetMaxLength" method the new limit is dropped silently.
		    MethodBase mi = obj.GetType().GetMethod("SetMaxLength");
		    if (mi != null)
		    	mi.Invoke(obj, new object[] { propertyName, maxLength });
	    }
    }
}
