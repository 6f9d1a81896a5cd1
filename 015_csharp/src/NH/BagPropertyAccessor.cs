/*
 * Lets NHibernate read and write a collection that an entity keeps inside a wrapper object,
 * reaching through the named property to the wrapper's Collection member. Each getter or setter is
 * a BagProperty that finds the property by name with reflection, including non-public properties,
 * on every call. It reports ICollection of the wrapper's element type as its return type.
 */
using System;
using System.Linq;
using System.Reflection;
using NHibernate.Engine;
using NHibernate.Properties;

namespace RenriNex.Entities
{
    public class BagPropertyAccessor : IPropertyAccessor
    {
        #region IPropertyAccessor Members

        public bool CanAccessThroughReflectionOptimizer
        {
            // False keeps NHibernate on these reflection-based getters and setters rather than an
            // optimized accessor.
            get { return false; }
        }

        public IGetter GetGetter(Type type, string propertyName)
        {
            return new BagProperty(type, propertyName);
        }

        public ISetter GetSetter(Type type, string propertyName)
        {
            return new BagProperty(type, propertyName);
        }

        #endregion

        #region Nested type: BagProperty

        private class BagProperty : IGetter, ISetter
        {
            private readonly Type returnType;

            private readonly string propertyName;

            public BagProperty(Type type, string propertyName)
            {
                this.propertyName = propertyName;
                // For a property declared as Wrapper<Order>, the first generic argument Order
                // gives ICollection<Order>; First throws if no property has that name.
                this.returnType = typeof(System.Collections.Generic.ICollection<>).MakeGenericType(type.GetPropertiesIncludingNonPublic().First(pi => pi.Name == propertyName).PropertyType.GetGenericArguments()[0]);  
            }

            public object Get(object target)
            {
                object value = target.GetType().GetPropertiesIncludingNonPublic().First(prop => prop.Name == propertyName).GetValue(target, null);

                // The wrapper is read from the entity and its Collection property is returned; a
                // null wrapper ends in NullReferenceException.
                return value.GetType().InvokeMember("Collection", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetProperty, null, value, new object[0]);
            }

            public void Set(object target, object value)
            {
                object targetProperty = target.GetType().GetPropertiesIncludingNonPublic().First(prop => prop.Name == propertyName).GetValue(target, null);

                // Writes the collection NHibernate supplies into the existing wrapper's
                // Collection, so the wrapper instance itself stays in place.
                targetProperty.GetType().InvokeMember("Collection", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.SetProperty, null, targetProperty, new object[] { value });
            }


            public object GetForInsert(object owner, System.Collections.IDictionary mergeMap, ISessionImplementor session)
            {
                return Get(owner);
            }

            public MethodInfo Method
            {
                get { return null; }
            }

            public string PropertyName
            {
                get { return propertyName; }
            }

            public Type ReturnType
            {
                get { return returnType; }
            }
        }

        #endregion
    }
}
