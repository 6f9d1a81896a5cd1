using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace RenriNex.Entities
{
   public class BlobMemberDescription : MemberDescription
   {
      private readonly BlobMemberAttribute attribute;

      public BlobMemberDescription(PropertyInfo propInfo, BlobMemberAttribute attribute) :
         base(propInfo, attribute)
      {
         this.attribute = attribute;
      }

      public string ColumnName
      {
         get { return attribute.ColumnName ?? PropName; }
      }

      public override IEnumerable<IItemMember> CreateMembers()
      {
         yield return new StaticMember(PropInfo, attribute, -1);
      }

      public override void CopyItem(ItemBase itemSrc, ItemBase itemDst, Dictionary<ItemBase, ItemBase> mapping)
      {
         ((Blob)PropInfo.GetValue(itemDst, null)).SetBlob(((Blob)PropInfo.GetValue(itemSrc, null)).GetBlob());
      }

      public override void CreateColumns(DataTable table)
      {
         table.Columns.Add(new DataColumn(ColumnName) { DataType = typeof(byte[]) });
      }
   }
}
