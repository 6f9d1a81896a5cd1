/*
 * Describes a collection property in a many-to-many relation stored in a pivot table with two int
 * columns. One column holds the owner table's id and the other holds the related table's id. Only
 * the non-inverse side creates the pivot table and both foreign keys, each cascading updates and
 * deletes. InitItem hands each collection its owner and this description, and CopyItem fills the
 * destination collection with the mapped copies of the source's sub-items.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace RenriNex.Entities
{
   public class ManyToManyMemberDescription : MemberDescription, IToManyMemberDescription
   {
      private readonly ManyToManyMemberAttribute attribute;
      private readonly StaticMember staticMember;

      public ManyToManyMemberDescription(PropertyInfo propInfo, ManyToManyMemberAttribute attribute) :
         base(propInfo, attribute)
      {
         this.attribute = attribute;
         this.staticMember = new StaticMember(PropInfo, attribute, -1);
      }

      public Type EnumeratedType
      {
         // The first generic argument of the property type, so a collection of Tag gives Tag. A
         // non-generic property type makes the index throw.
         get { return PropType.GetGenericArguments()[0]; }
      }

      private string RelatedTableName
      {
         get { return ItemType.GetTableName(EnumeratedType); }
      }

      public string ColumnName
      {
         get
         {
            // Prefixes id to the owning type's table name, so an owner table named Person gives
            // idPerson.
            return String.Format("id{0}", ItemType.GetTableName(this.PropInfo.ReflectedType));
         }
      }

      public string RelatedColumnName
      {
         get
         {
            return String.Format("id{0}", RelatedTableName);
         }
      }

      public string PivotTableName
      {
         get { return attribute.PivotTableName; }
      }

      public bool IsInverse
      {
         get { return attribute.IsInverse; }
      }

      public override IEnumerable<IItemMember> CreateMembers()
      {
         yield return this.staticMember;
      }

      public override void InitItem(ItemBase item)
      {
         var collection = PropInfo.GetValue(item, null);
         // The collection must have a non-public instance method named Init that accepts the owner
         // item and this description; otherwise InvokeMember throws.
         collection.GetType().InvokeMember("Init", BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.NonPublic, null, collection, new object[] { item, this });
      }

      public override void CopyItem(ItemBase itemSrc, ItemBase itemDst, Dictionary<ItemBase, ItemBase> mapping)
      {
         var collectionSrc = (IItemCollection)PropInfo.GetValue(itemSrc, null);
         var collectionDst = (IItemCollection)PropInfo.GetValue(itemDst, null);
         // Adds to the destination without clearing it first. mapping must contain every source
         // sub-item.
         foreach (ItemBase subitemSrc in collectionSrc)
            collectionDst.Add(mapping[subitemSrc]);
      }

      public void SyncOtherEnd(ItemBase owner, ItemBase item)
      {
      }

      public override void CreateColumns(DataTable table)
      {
         // Only the non-inverse side creates the pivot table; adding it again from the inverse
         // side would fail on the duplicate table name.
         if (!this.IsInverse)
         {
            var pivotTable = new DataTable(this.attribute.PivotTableName);
            pivotTable.Columns.Add(this.ColumnName, typeof(int));
            pivotTable.Columns.Add(this.RelatedColumnName, typeof(int));
            table.DataSet.Tables.Add(pivotTable);
         }
      }

      public override void CreateRelations(DataTable table)
      {
         if (!this.IsInverse)
         {
            var pivotTable = table.DataSet.Tables[attribute.PivotTableName];

            {
               var parent = table.Columns["id"];
               // The pivot column is looked up by id plus the table's actual TableName, so that
               // name must equal the name ColumnName was built from.
               var child = pivotTable.Columns[String.Format("id{0}", table.TableName)];
               var cons = new ForeignKeyConstraint(attribute.Relation, parent, child);
               cons.UpdateRule = Rule.Cascade;
               // Deleting the owner row removes its pivot rows, and a changed id cascades into
               // them.
               cons.DeleteRule = Rule.Cascade;
               cons.AcceptRejectRule = AcceptRejectRule.None;
               pivotTable.Constraints.Add(cons);
               table.DataSet.Relations.Add(new DataRelation(attribute.Relation, parent, child, false));
            }

            {
               // The related table must already be in the DataSet when this runs.
               var parent = table.DataSet.Tables[this.RelatedTableName].Columns["id"];
               var child = pivotTable.Columns[String.Format("id{0}", this.RelatedTableName)];
               var cons = new ForeignKeyConstraint(attribute.IndRelation, parent, child);
               cons.UpdateRule = Rule.Cascade;
               cons.DeleteRule = Rule.Cascade;
               cons.AcceptRejectRule = AcceptRejectRule.None;
               pivotTable.Constraints.Add(cons);
               table.DataSet.Relations.Add(new DataRelation(attribute.IndRelation, parent, child, false));
            }
         }
      }
   }
}
