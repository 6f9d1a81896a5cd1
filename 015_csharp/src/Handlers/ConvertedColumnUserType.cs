/*
 * Maps a property of type T through a converter created for typeof(T), converting the first column
 * on read and the bound parameter on write without any session context. The converter is created
 * lazily, so SqlTypes, ReturnedType and the conversion calls resolve it on first use. Values are
 * treated as immutable, so the copy, cache and merge hooks return them unchanged.
 */
using System;
using System.Data;
using NHibernate.SqlTypes;
using NHibernate.UserTypes;

namespace RenriNex.Entities
{
    [Serializable]
    public class ConvertedColumnUserType<T> : IUserType
    {
        /// <summary>
        /// Holds the Lazy returned by CreateConverter; reading the Converter property forces it.
        /// </summary>
        private readonly Lazy<IFullFieldConverter> converter;

        public ConvertedColumnUserType()
        {
            converter = ConvertedColumnMemberDescription.CreateConverter(typeof(T));
        }

        public IFullFieldConverter Converter { get { return converter.Value; } }

        #region IUserType Members

        public object NullSafeGet(System.Data.Common.DbDataReader rs, string[] names, NHibernate.Engine.ISessionImplementor session, object owner)
        {
            return Converter.ConvertFromDbValue(rs[names[0]]);
        }

        public void NullSafeSet(System.Data.Common.DbCommand cmd, object value, int index, NHibernate.Engine.ISessionImplementor session)
        {
            ((IDataParameter)cmd.Parameters[index]).Value = Converter.ConvertToDbValue(value);
        }

        public SqlType[] SqlTypes
        {
            get
            {
                // The column's SQL type follows the converter's DataColumnType: string maps to
                // String, int to Int32 and byte arrays to Binary, and any other type makes this
                // getter throw NotSupportedException.
                if (Converter.DataColumnType == typeof(String))
                {

                    return new[] { new SqlType(DbType.String) };

                }

                else if (Converter.DataColumnType == typeof(Boolean))
                {

                    // A bool column type is declared as DbType.String, the same as a string
                    // column.
                    return new[] { new SqlType(DbType.String) };

                }

                else if (Converter.DataColumnType == typeof(Int32))
                {

                    return new[] { new SqlType(DbType.Int32) };

                }

                else if (Converter.DataColumnType == typeof(Byte[]))
                {

                    return new[] { new SqlType(DbType.Binary) };

                }

                else { throw new NotSupportedException(); }

            }
        }

        public Type ReturnedType
        {
            get { return Converter.ValueType; }
        }

        public bool IsMutable
        {
            get { return false; }
        }

        bool IUserType.Equals(object x, object y)
        {
            // Reference equality comes first, then null on either side makes the pair unequal, and
            // otherwise the value's own Equals decides.
            if (x == y) return true;
            if (x == null || y == null) return false;
            return x.Equals(y);
        }

        public new int GetHashCode(object x)
        {
            return x.GetHashCode();
        }

        public object Assemble(object cached, object owner)
        {
            return cached;
        }

        public object Disassemble(object value)
        {
            return value;
        }

        public object DeepCopy(object value)
        {
            return value;
        }

        public object Replace(object original, object target, object owner)
        {
            return original;
        }

        #endregion
    }
}
