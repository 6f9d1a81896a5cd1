/*
 * Lets NHibernate map a property holding an Extension object as a string column. It reads and
 * writes the Extension's Content property through reflection instead of swapping the Extension
 * object. GetGetter and GetSetter return one ExtensionProperty type that fills both roles for the
 * named property.
 */
using System;
using NHibernate.Engine;
using NHibernate.Properties;
using System.Reflection;
using System.Collections;

namespace RenriNex.Entities
{
	public class ExtensionPropertyAccessor : IPropertyAccessor
	{
	    /// <summary>
	    /// False stops NHibernate from generating optimized accessors in place of these objects, so
	    /// all access goes through Get and Set.
	    /// </summary>
	    public bool CanAccessThroughReflectionOptimizer
	    {
	        get { return false; }
	    }

		public IGetter GetGetter(Type theClass, string propertyName)
		{
			return new ExtensionProperty(propertyName);
		}

		public ISetter GetSetter(Type theClass, string propertyName)
		{
			return new ExtensionProperty(propertyName);
		}
	
		private class ExtensionProperty : IGetter, ISetter
		{
			private readonly string propertyName;

			public ExtensionProperty(string  propertyName)
			{
				this.propertyName = propertyName;
			}

			public object Get(object target)
			{
				// The named property is resolved on target's runtime type and its value is cast to
				// Extension. That instance stays in place and only its Content is read or written.
				var extension = (Extension) target.GetType().GetProperty(propertyName).GetValue(target, null);
				return typeof(Extension).InvokeMember("Content", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty, null, extension, new object[] {});
			}

			public void Set(object target, object value)
			{
				var extension = (Extension)target.GetType().GetProperty(propertyName).GetValue(target, null);
				// Content is matched whether it is public or non-public, and the value is written
				// into the existing Extension.
				typeof(Extension).InvokeMember("Content", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.SetProperty, null, extension, new object[] { value });
			}

			public object GetForInsert(object owner, IDictionary mergeMap, ISessionImplementor session)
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
				// Must agree with the string type of Content that Get returns.
				get { return typeof(string); }
			}
		}
	}
}
