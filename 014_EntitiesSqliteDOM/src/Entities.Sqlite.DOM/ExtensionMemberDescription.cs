/*
 * Describes a property holding an Extension, stored as a string column of length 2000, with a
 * schema row per table kept in a shared ExtensionSchema table. Dynamic members are produced by
 * ExtensionDynamicMemberDescription. The PropName_ prefix helpers translate between link member
 * names and extension field names. Schema rows are removed or copied through the given
 * transactions when a table's schema is deleted or copied.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace RenriNex.Entities
{
   public class ExtensionMemberDescription : MemberDescription
   {
      private const string schemaTableName = "ExtensionSchema";

      private readonly ExtensionMemberAttribute attribute;

      public ExtensionMemberDescription(PropertyInfo propInfo, ExtensionMemberAttribute attribute) :
         base(propInfo, attribute)
      {
         this.attribute = attribute;
      }

      public override IEnumerable<IItemMember> CreateMembers()
      {
         yield return new StaticMember(PropInfo.ReflectedType.GetProperty(PropName), attribute, -1);
      }

      public override IDynamicMemberDescription CreateDynamicMemberDescription(ItemType itemType, ItemContext context)
      {
         return new ExtensionDynamicMemberDescription(this, itemType, context);
      }

      public override void DeleteSchema(ItemContextTransaction tx, string tableName)
      {
         // SingleOrDefault throws if more than one schema row has this table name; when none
         // exists nothing happens.
         var schema = tx.QueryIntern<ExtensionSchema>().SingleOrDefault(s => s.TableName == tableName);
         if (schema != null)
            tx.Context.RemoveIntern(schema);
      }

      public override void CopySchema(ItemContextTransaction txSrc, ItemContextTransaction txDst, string tableNameSrc, string tableNameDst)
      {
         // The destination always gets a new schema row, with an empty Schema when the source has
         // none. Version and DeletedFields are not copied.
         var schemaSrc = txSrc.QueryIntern<ExtensionSchema>().SingleOrDefault(s => s.TableName == tableNameSrc);
         var schemaDst = new ExtensionSchema();
         if (schemaSrc != null)
            schemaDst.Schema = schemaSrc.Schema;
         schemaDst.TableName = tableNameDst;
         txDst.Context.AddIntern(schemaDst);
      }

      public override void CopyItem(ItemBase itemSrc, ItemBase itemDst, Dictionary<ItemBase, ItemBase> mapping)
      {
         // Copies the source extension's content into the destination item's existing Extension
         // object.
         this.GetExtension(itemSrc).CopyTo(this.GetExtension(itemDst));
      }

      internal Extension GetExtension(ItemBase item)
      {
         return (Extension)PropInfo.ReflectedType.GetProperty(PropName).GetValue(item, null);
      }

      /// <summary>
      /// The three helpers share Prefix. With PropName Ext, IsLinkPropName("Ext_Color") is true,
      /// GetLinkedPropName("Ext_Color") gives Color, and GetLinkPropName("Color") gives Ext_Color.
      /// </summary>
      internal bool IsLinkPropName(string name)
      {
         return name.StartsWith(this.Prefix);
      }

      internal string GetLinkPropName(string name)
      {
         return String.Format("{0}{1}", Prefix, name);
      }

      internal string GetLinkedPropName(string name)
      {
         // Assumes that name starts with the prefix; a shorter string makes Substring throw.
         return name.Substring(Prefix.Length);
      }

      private string Prefix
      {
         get { return String.Format("{0}{1}", PropName, '_'); }
      }

      #region
      public string ColumnName
      {
         get
         {
            return attribute.ColumnName;
         }
      }

      public override void CreateColumns(DataTable table)
      {
         // The schema table is built on every call but added only when the DataSet has none yet,
         // so all extension members share one table. Its id counts down from -1 for rows that have
         // not been saved yet.
         var schemaTable = new DataTable(schemaTableName);
         schemaTable.Columns.Add(new DataColumn() { ColumnName = "id", AllowDBNull = false, DataType = typeof(int), AutoIncrement = true, AutoIncrementSeed = -1, AutoIncrementStep = -1 });
         schemaTable.Columns.Add(new DataColumn() { ColumnName = "Version", DataType = typeof(int) });
         schemaTable.Columns.Add(new DataColumn("TableName") { DataType = typeof(String), MaxLength = 50 });
         schemaTable.Columns.Add(new DataColumn("Schema") { DataType = typeof(String) });
         schemaTable.Columns.Add(new DataColumn("DeletedFields") { DataType = typeof(String) });
         if (!table.DataSet.Tables.Contains(schemaTableName))
            table.DataSet.Tables.Add(schemaTable);
         // Uses the attribute's ColumnName directly, with no fallback to the property name.
         table.Columns.Add(new DataColumn(attribute.ColumnName) { DataType = typeof(String), MaxLength = 2000 });
      }

      public override void CreateRelations(DataTable table)
      {
         var schemaTable = table.DataSet.Tables[schemaTableName];
         // Sets the primary key only the first time, so later extension members do not add a
         // second key constraint.
         if (schemaTable.PrimaryKey.Length == 0)
         {
            schemaTable.Constraints.Add(new UniqueConstraint(schemaTable.Columns["id"], true));
            schemaTable.Columns["id"].Unique = true;
         }
      }
      #endregion
   }
}
