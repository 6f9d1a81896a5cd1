/*
 * Describes a property that references one sub-item in another table. It adds an int foreign key
 * column and a ForeignKeyConstraint plus DataRelation, both named by the attribute's Relation, and
 * it exposes each member of the sub-item's type as a flattened LinkMember. Deleting an item
 * deletes its sub-item. Copying points the destination at the mapped copy of the source sub-item
 * and then deletes the destination's previous sub-item. CreateColumns must run before
 * CreateRelations, and the sub-item's table must already be in the DataSet at that point.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;

namespace RenriNex.Entities
{
   public class CompositionMemberDescription : MemberDescription
   {
      private readonly CompositionMemberAttribute attribute;
      private readonly StaticMember staticMember;

      public CompositionMemberDescription(PropertyInfo propInfo, CompositionMemberAttribute attribute) :
         base(propInfo, attribute)
      {
         this.attribute = attribute;
         // Created once and shared: it is returned first by CreateMembers and serves as the parent
         // of every LinkMember.
         this.staticMember = new StaticMember(PropInfo.ReflectedType.GetProperty(PropName), attribute, -1);
      }

      public override IEnumerable<IItemMember> CreateMembers()
      {
         yield return this.staticMember;
         foreach (var m in ItemType.GetItemType(PropType).Members)
         {
            // Skips the member named This. Each other member becomes a LinkMember named
            // PropName_Member, so property Address with member City gives Address_City. Its
            // display name is the prefix followed by the member's display name.
            if (m.Name != "This")
               yield return new LinkMember(String.Format("{0}{1}{2}", PropName, '_', m.Name), this.staticMember, m, String.Format("{0}{1}", attribute.DisplayNamePrefix, m.DisplayName));
         }
      }

      public override void InitItem(ItemBase item)
      {
      }

      public override void DeleteItem(ItemBase item)
      {
         // Reads the sub-item through the member's descriptor; a null sub-item means nothing is
         // deleted.
         var subitem = (ItemBase)this.staticMember.PropertyDescriptor.GetValue(item);
         if (subitem != null)
            subitem.Delete();
      }

      public override void CopyItem(ItemBase itemSrc, ItemBase itemDst, Dictionary<ItemBase, ItemBase> mapping)
      {
         var subitemSrc = (ItemBase)PropInfo.GetValue(itemSrc, null);
         var subitemDst = (ItemBase)PropInfo.GetValue(itemDst, null);
         // NonPublic in the binding flags lets a private setter be used. mapping must contain the
         // source sub-item, or the dictionary indexer throws KeyNotFoundException.
         PropInfo.DeclaringType.InvokeMember(PropName, BindingFlags.SetProperty | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance, null, itemDst, new object[] { subitemSrc == null ? null : mapping[subitemSrc] });
         // The destination's previous sub-item was read before the assignment, so it is the old
         // one that gets deleted.
         if (subitemDst != null)
            subitemDst.Delete();
      }

      public string ColumnName
      {
         get
         {
            // Prefixes id to the attribute's ColumnName, or to the property name when that is
            // null, so property Address gives idAddress.
            return attribute.ColumnName == null ? String.Format("id{0}", PropName) : String.Format("id{0}", attribute.ColumnName);
         }
      }

      public bool Fetch
      {
         get
         {
            return attribute.Fetch;
         }
      }

      public override void CreateColumns(DataTable table)
      {
         // If another member already registered a relation with this name, no second key column is
         // added. CreateRelations makes the same check, so the column and the relation appear only
         // once.
         if (!table.DataSet.Relations.Contains(attribute.Relation))
         {
            var col = new DataColumn(this.ColumnName);
            col.DataType = typeof(int);
            table.Columns.Add(col);
         }
      }
      public override void CreateRelations(DataTable table)
      {
         if (!table.DataSet.Relations.Contains(attribute.Relation))
         {
            // The referenced table's name comes from ItemType.GetTableName, and that table needs
            // an id column.
            var parent = table.DataSet.Tables[ItemType.GetTableName(PropType)].Columns["id"];
            var child = table.Columns[this.ColumnName];
            var cons = new ForeignKeyConstraint(attribute.Relation, parent, child);
            // A changed id cascades into this column, and deleting the referenced row sets this
            // column to null instead of deleting the owner row.
            cons.UpdateRule = Rule.Cascade;
            cons.DeleteRule = Rule.SetNull;
            cons.AcceptRejectRule = AcceptRejectRule.None;
            table.Constraints.Add(cons);
            table.DataSet.Relations.Add(new DataRelation(attribute.Relation, parent, child, false));
         }
      }
   }
}
