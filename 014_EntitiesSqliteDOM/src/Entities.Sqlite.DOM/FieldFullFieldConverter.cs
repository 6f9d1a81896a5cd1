using System;

namespace RenriNex.Entities
{
   /// <summary>
   /// A field converter that handles null values (DBNull in the database) itself.
   /// </summary>
   public interface IFullFieldConverter : IFieldConverter
   {
   }

   /// <summary>
   /// Makes an <see cref="IFieldConverter"/> full: null and DBNull are passed by, other values are converted.
   /// </summary>
   public class FieldFullFieldConverter : IFullFieldConverter
   {
      private readonly IFieldConverter converter;

      public FieldFullFieldConverter(IFieldConverter converter)
      {
         this.converter = converter;
      }

      public Type ValueType
      {
         get { return converter.ValueType; }
      }

      public Type DataColumnType
      {
         get { return converter.DataColumnType; }
      }

      public string StandardPrefix
      {
         get { return converter.StandardPrefix; }
      }

      public int StandardLength
      {
         get { return converter.StandardLength; }
      }

      public object ConvertToDbValue(object value)
      {
         return value == null ? DBNull.Value : converter.ConvertToDbValue(value);
      }

      public object ConvertFromDbValue(object dbValue)
      {
         return dbValue == null || dbValue == DBNull.Value ? null : converter.ConvertFromDbValue(dbValue);
      }
   }
}
