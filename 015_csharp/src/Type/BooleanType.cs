/*
 * Stores a bool as the text "True" or "False" in a fixed-length string column and reads it back by
 * parsing that text, passing null through in both directions. Values are immutable, so the copy,
 * cache and merge hooks return them unchanged.
 */
using System;
using System.Data;
using NHibernate.SqlTypes;
using NHibernate.UserTypes;

namespace RenriNex.Entities
{
    public class BooleanType : IUserType
    {
        #region Fields

        private readonly SqlType baseType = new SqlType(DbType.StringFixedLength);

        #endregion

        #region IUserType Members

        public bool IsMutable
        {
            get { return false; }
        }

        public Type ReturnedType
        {
            get { return typeof (bool); }
        }

        public SqlType[] SqlTypes
        {
            get { return new[] {baseType}; }
        }

        public object NullSafeGet(System.Data.Common.DbDataReader rs, string[] names, NHibernate.Engine.ISessionImplementor session, object owner)
        {
            // Reads the column through NHibernate's string type, which gives null for a database
            // null.
            object obj = NHibernate.NHibernateUtil.String.NullSafeGet(rs, names[0], session);
            if (obj == null) return null;
            // Convert.ToBoolean parses "True" and "False" without regard to case and throws
            // FormatException for any other text.
            return Convert.ToBoolean(obj);
        }

        public void NullSafeSet(System.Data.Common.DbCommand cmd, object value, int index, NHibernate.Engine.ISessionImplementor session)
        {
            if (value == null)
            {
                ((IDataParameter) cmd.Parameters[index]).Value = DBNull.Value;
                return;
            }
            // Convert.ToBoolean also accepts non-string values, so a numeric zero is written as
            // "False" and any other number as "True".
            bool boolValue = Convert.ToBoolean(value);
            ((IDataParameter) cmd.Parameters[index]).Value = (boolValue ? "True" : "False");
        }

        public object DeepCopy(object value)
        {
            if (value == null) return null;
            return value;
        }

        public object Replace(object original, object target, object owner)
        {
            return original;
        }

        public object Assemble(object cached, object owner)
        {
            return cached;
        }

        public object Disassemble(object value)
        {
            return value;
        }

        /// <summary>
        /// Declared with new, it hides the static object.Equals(object, object) and serves as the
        /// interface's equality check.
        /// </summary>
        public new bool Equals(object x, object y)
        {
            if (x == y) return true;
            if (x == null || y == null) return false;
            return x.Equals(y);
        }

        public int GetHashCode(object x)
        {
            return x.GetHashCode();
        }

        #endregion
    }
}
