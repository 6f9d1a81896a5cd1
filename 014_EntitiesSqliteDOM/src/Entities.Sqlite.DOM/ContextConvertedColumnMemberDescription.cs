using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace RenriNex.Entities
{
   /// <summary>
   /// A column whose value is converted with the help of the <see cref="ItemContext"/> (<see cref="IContextFieldConverter"/>).
   /// </summary>
   public class ContextConvertedColumnMemberDescription : MemberDescription
   {
      private readonly Type converterType;
      private readonly IContextFieldConverter converter;
      private readonly string parameter;

      public static IContextFieldConverter CreateConverter(Type type)
      {
         return (IContextFieldConverter)Activator.CreateInstance(type);
      }

      public ContextConvertedColumnMemberDescription(PropertyInfo propInfo, MemberAttribute attribute, Type converterType, string parameter) :
         base(propInfo, attribute)
      {
         this.converterType = converterType;
         this.converter = CreateConverter(converterType);
         this.parameter = parameter;
      }

      public Type ConverterType
      {
         get { return converterType; }
      }

      public string Parameter
      {
         get { return parameter; }
      }

      public virtual string ColumnName
      {
         get { return converter.GetColumnName(PropName); }
      }

      public int MaxLength
      {
         get { return converter.StandardLength; }
      }

      public override IEnumerable<IItemMember> CreateMembers()
      {
         yield return new StaticMember(PropInfo, Attribute, MaxLength);
      }

      public override void CreateColumns(DataTable table)
      {
         var col = new DataColumn(ColumnName) { DataType = converter.DataColumnType };
         if (col.DataType == typeof(String) && MaxLength > 0)
            col.MaxLength = MaxLength;
         table.Columns.Add(col);
      }
   }
}
