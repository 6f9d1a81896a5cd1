/*
 * Maps a property through a converter chosen by the type argument, giving the converter the item
 * context from the session's interceptor and a string parameter from the mapping. The mapping sets
 * that parameter through SetParameterValues before any read or write. NullSafeGet and NullSafeSet
 * cast the session interceptor to SessionLocalInterceptor and convert only when its DataAccess is
 * set. The composite part exposes one string property and treats values as immutable, so the copy,
 * cache and merge hooks hand values back unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using NHibernate;
using NHibernate.Engine;
using NHibernate.UserTypes;

namespace RenriNex.Entities
{
    [Serializable]
    public class ContextConvertedColumnUserType<T> : ICompositeUserType, IParameterizedType
    {
        /// <summary>
        /// Built once per instance from typeof(T); it supplies ReturnedClass and does the
        /// conversion in both directions.
        /// </summary>
        private readonly IContextFieldConverter converter;

        private string parameter;

        public ContextConvertedColumnUserType()
        {
            this.converter = ContextConvertedColumnMemberDescription.CreateConverter(typeof(T));
        }

        #region IParameterizedType Members

        public void SetParameterValues(IDictionary<string, string> parameters)
        {
            // Read from the mapping parameters under the key "Parameter" and passed unchanged to
            // every conversion.
            this.parameter = parameters["Parameter"];
        }

        #endregion

        public object NullSafeGet(System.Data.Common.DbDataReader dr, string[] names, ISessionImplementor session, object owner)
        {
            // The cast throws InvalidCastException if the session uses any other interceptor type.
            SessionLocalInterceptor interceptor = (SessionLocalInterceptor)session.Interceptor;
            if (interceptor.DataAccess != null)
            {
                ItemContext context = interceptor.DataAccess.Context;
                // Only the first column name is read, and the raw reader value goes to the
                // converter as it is.
                return this.converter.ConvertFromDbValue(dr[names[0]], context, this.parameter);
            }
            else
            {
                // Without a DataAccess there is no context, so the property loads as null.
                return null;
            }
        }

        public void NullSafeSet(System.Data.Common.DbCommand cmd, object value, int index, bool[] settable, ISessionImplementor session)
        {
            SessionLocalInterceptor interceptor = (SessionLocalInterceptor)session.Interceptor;
            // When DataAccess is null, the parameter at index keeps whatever value the command
            // already holds.
            if (interceptor.DataAccess != null)
            {
                ItemContext context = interceptor.DataAccess.Context;
                ((IDataParameter)cmd.Parameters[index]).Value = this.converter.ConvertToDbValue(value, context, this.parameter);
            }
        }

        #region ICompositeUserType Members

        public string[] PropertyNames => new[] { "Id2" };

        public NHibernate.Type.IType[] PropertyTypes => new NHibernate.Type.IType[] { NHibernateUtil.String };

        public object GetPropertyValue(object component, int property)
        {
            // Returns the component's Id property for any index, found by reflection on each call.
            return component.GetType().GetProperty("Id").GetValue(component, null);
        }

        public void SetPropertyValue(object component, int property, object value)
        {
            throw new NotSupportedException();
        }

        public Type ReturnedClass
        {
            get { return this.converter.ValueType; }
        }

        public bool IsMutable
        {
            get { return false; }
        }

        bool ICompositeUserType.Equals(object x, object y)
        {
            if (x == y) return true;
            if (x == null || y == null) return false;
            return x.Equals(y);
        }

        public new int GetHashCode(object x)
        {
            return x.GetHashCode();
        }

        public object Assemble(object cached, ISessionImplementor session, object owner)
        {
            return cached;
        }

        public object Disassemble(object value, ISessionImplementor session)
        {
            return value;
        }

        public object DeepCopy(object value)
        {
            return value;
        }

        public object Replace(object original, object target, ISessionImplementor session, object owner)
        {
            return original;
        }

        #endregion
    }
}
