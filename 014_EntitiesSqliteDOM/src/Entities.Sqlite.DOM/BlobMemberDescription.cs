using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace RenriNex.Entities
{
   /// <summary>
   /// Binary data of an item, stored in a blob column.
   /// </summary>
   public class Blob
   {
      private byte[] buffer;

      internal byte[] Buffer
      {
         get { return this.buffer; }
         set { this.buffer = value; }
      }

      public bool IsNull
      {
         get { return this.buffer == null; }
      }

      public byte[] GetBlob()
      {
         return this.buffer;
      }

      public void SetBlob(byte[] value)
      {
         this.buffer = value;
      }
   }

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
