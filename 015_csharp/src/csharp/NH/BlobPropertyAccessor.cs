/*
 * Lets NHibernate map a property holding a Blob object as a byte[] column. It reads and writes the
 * Blob's Buffer property through reflection and never replaces the Blob itself. GetGetter and
 * GetSetter both return a BlobProperty for the named property, and that one type serves as both
 * getter and setter.
 */
using System;
using NHibernate.Engine;
using NHibernate.Properties;
using System.Reflection;
using System.Collections;

namespace RenriNex.Entities
{
	public class BlobPropertyAccessor : IPropertyAccessor
	{
	    /// <summary>
	    /// Returning false stops NHibernate from putting generated optimized accessors in place of
	    /// these objects, so every read and write goes through Get and Set.
	    /// </summary>
	    public bool CanAccessThroughReflectionOptimizer
	    {
	        get { return false; }
	    }

		public IGetter GetGetter(Type theClass, string propertyName)
		{
			return new BlobProperty(propertyName);
		}

		public ISetter GetSetter(Type theClass, string propertyName)
		{
			return new BlobProperty(propertyName);
		}
	
		private class BlobProperty : IGetter, ISetter
		{
			private readonly string propertyName;

			public BlobProperty(string  propertyName)
			{
				this.propertyName = propertyName;
			}

			public object Get(object target)
			{
				// The named property is resolved on the runtime type of target and its value is
				// cast to Blob, so the entity must expose it as a public instance property of that
				// type.
				var blob = (Blob) target.GetType().GetProperty(propertyName).GetValue(target, null);
				// The binding flags match Buffer whether it is public or non-public.
				return typeof(Blob).InvokeMember("Buffer", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty, null, blob, new object[] { });
			}

			public void Set(object target, object value)
			{
				var blob = (Blob)target.GetType().GetProperty(propertyName).GetValue(target, null);
				// The value goes into the existing Blob, so the entity keeps the same Blob
				// instance.
				typeof(Blob).InvokeMember("Buffer", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.SetProperty, null, blob, new object[] { value });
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
				// Must match the byte array that Get returns from Buffer.
				get { return typeof(byte[]); }
			}
		}
	}
}
