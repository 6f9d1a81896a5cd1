/*
 * Describes a property stored in a single column of its item's table. It creates one StaticMember
 * for the property, copies the value directly between items, and adds a typed DataColumn named by
 * ColumnName. The column name falls back to the property name when the attribute gives none.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace RenriNex.Entities
{
   public class ColumnMemberDescription : MemberDescription
   {
      private readonly ColumnMemberAttribute attribute;

      public ColumnMemberDescription(PropertyInfo propInfo, ColumnMemberAttribute attribute) :
         base(propInfo, attribute)
      {
         this.attribute = attribute;
      }

      public string ColumnName
      {
         get
         {
            // A ColumnName of null on the attribute means the property name is used; an empty
            // string is kept as given.
            return attribute.ColumnName ?? PropName;
         }
      }

      public int MaxLength
      {
         get
         {
            return attribute.MaxLength;
         }
      }

      public bool IsLazy
      {
         get { return attribute.IsLazy; }
      }

      public override IEnumerable<IItemMember> CreateMembers()
      {
         yield return new StaticMember(PropInfo, attribute, attribute.MaxLength);
      }

      public override void CopyItem(ItemBase itemSrc, ItemBase itemDst, Dictionary<ItemBase, ItemBase> mapping)
      {
         // Copies the value as it is, so for a byte[] property both items end up referring to the
         // same array.
         PropInfo.SetValue(itemDst, PropInfo.GetValue(itemSrc, null), null);
      }

      public override void CreateColumns(DataTable table)
      {
         var col = new DataColumn(ColumnName);
         // Nullable value types map to their underlying column type, for example bool? becomes a
         // bool column. Only the six listed types are accepted; any other type, including a
         // non-nullable int, throws ArgumentOutOfRangeException.
         if (PropType == typeof(bool?))
            col.DataType = typeof(bool);
         else if (PropType == typeof(int?))
            col.DataType = typeof(int);
         else if (PropType == typeof(decimal?))
            col.DataType = typeof(decimal);
         else if (PropType == typeof(DateTime?))
            col.DataType = typeof(DateTime);
         else if (PropType == typeof(String))
         {
            col.DataType = typeof(String);
            // A length of 0 leaves the DataColumn's default MaxLength in place.
            if (attribute.MaxLength > 0)
               col.MaxLength = attribute.MaxLength;
         }
         else if (PropType == typeof(byte[]))
            col.DataType = typeof(byte[]);
         else
            throw new ArgumentOutOfRangeException(String.Format("{0} ist kein erlaubter Typ für ColumnMember.", PropType));
         table.Columns.Add(col);
      }
   }
}
