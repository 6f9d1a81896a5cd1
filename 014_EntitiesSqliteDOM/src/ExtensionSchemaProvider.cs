/*
 * Manages the column layout of one item type's extension table and the dynamic members derived
 * from it. The ExtensionSchema record comes from the context's cache; if it is not cached, it is
 * queried from storage, and if not found, created and registered. The record is then cached under
 * the item type's table name. Adding or renaming a column writes the XML schema back into the
 * record, while deleting only records the name in DeletedFields. Each change rebuilds the member
 * list and then raises DynamicMembersChanged. Extensions build their own tables through
 * CreateExtensionSchemaTable, so they follow the stored schema.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;

namespace RenriNex.Entities
{
    public class ExtensionSchemaProvider
    {
        private readonly ExtensionSchema schema;

        private readonly DataTable extensionSchemaTable;

        private IndexedEnumerable<string, IItemMember> dynamicMembers;

        private readonly WeakEvent<EventHandler> dynamicMembersChanged = new WeakEvent<EventHandler>();

        public ExtensionSchemaProvider(ItemContext context, ItemType itemType)
        {
            // The cache key is the item type's TableName, while the storage lookup and the new
            // record use GetExtensionTableName.
            if (context.ExtensionSchemas.ContainsKey(itemType.TableName))
            {
                schema = context.ExtensionSchemas[itemType.TableName];
            }
            else
            {
                using (ItemContextTransaction itemContextTransaction = context.BeginTransaction())
                {
                    schema = (from s in itemContextTransaction.QueryIntern<ExtensionSchema>()
                              where s.TableName == context.GetExtensionTableName(itemType)
                              select s).SingleOrDefault();
                }
                if (schema == null)
                {
                    schema = new ExtensionSchema
                    {
                        TableName = context.GetExtensionTableName(itemType)
                    };
                    // When there is no extension table name, the record stays in memory only, and
                    // AddMember, RenameMember and DeleteMember throw NotSupportedException.
                    if (schema.TableName != null)
                    {
                        context.AddIntern(schema);
                    }
                }
                context.ExtensionSchemas.Add(itemType.TableName, schema);
            }
            extensionSchemaTable = CreateExtensionSchemaTable();
            UpdateMembers();
        }

        public event EventHandler DynamicMembersChanged
        {
            add
            {
                dynamicMembersChanged.Add(value);
            }
            remove
            {
                dynamicMembersChanged.Remove(value);
            }
        }

        public IndexedEnumerable<string, IItemMember> DynamicMembers
        {
            get
            {
                return dynamicMembers;
            }
        }

        public void AddMember(string displayName)
        {
            if (schema.TableName == null)
            {
                throw new NotSupportedException();
            }
            // The new column gets the lowest unused generated name, a string type and the display
            // name as its caption.
            DataColumn dataColumn = new DataColumn(CreateColumnName());
            dataColumn.Caption = displayName;
            dataColumn.DataType = typeof(string);
            extensionSchemaTable.Columns.Add(dataColumn);
            // The schema is written before members are rebuilt and the event is raised.
            // Subscribers that rebuild their tables in response therefore read a schema that
            // already contains the column.
            WriteExtensionSchemaTable();
            UpdateMembers();
            dynamicMembersChanged.Raise(this, EventArgs.Empty);
        }

        public void RenameMember(string fieldName, string newDisplayName)
        {
            if (schema.TableName == null)
            {
                throw new NotSupportedException();
            }
            extensionSchemaTable.Columns[fieldName].Caption = newDisplayName;
            WriteExtensionSchemaTable();
            UpdateMembers();
            dynamicMembersChanged.Raise(this, EventArgs.Empty);
        }

        public void DeleteMember(string fieldName)
        {
            if (schema.TableName == null)
            {
                throw new NotSupportedException();
            }
            // The column stays in the schema and is only hidden. Because its name stays recorded,
            // it is never reused.
            if (!DeletedMembers.Contains(fieldName))
            {
                DeletedMembers = DeletedMembers.Union(new string[1]
                {
                    fieldName
                }).ToArray();
            }
            UpdateMembers();
            dynamicMembersChanged.Raise(this, EventArgs.Empty);
        }

        private string[] DeletedMembers
        {
            get
            {
                if (schema.DeletedFields == null)
                {
                    return new string[0];
                }
                // For example, "Merkmal2;Merkmal5" yields two names.
                return schema.DeletedFields.Split(";".ToCharArray());
            }
            set
            {
                schema.DeletedFields = string.Join(";", value);
            }
        }

        internal DataTable CreateExtensionSchemaTable()
        {
            DataTable dataTable = new DataTable("Extension");
            // Schema text that cannot be read produces a table with no columns instead of an
            // exception.
            if (schema.Schema != null)
            {
                try
                {
                    using (TextReader textReader = new StringReader(schema.Schema))
                    {
                        dataTable.ReadXmlSchema(textReader);
                    }
                }
                catch (XmlException)
                {
                }
                catch (FormatException)
                {
                }
            }
            return dataTable;
        }

        private void WriteExtensionSchemaTable()
        {
            using (TextWriter textWriter = new StringWriter())
            {
                extensionSchemaTable.WriteXmlSchema(textWriter);
                schema.Schema = textWriter.ToString();
            }
        }

        /// <summary>
        /// Counts up from 1 until a name is neither an existing column nor a deleted one. For
        /// example, with Merkmal1 and Merkmal2 present and Merkmal3 deleted, the result is
        /// Merkmal4.
        /// </summary>
        private string CreateColumnName()
        {
            int num;
            for (num = 1; ColumnExists(GetColumnName(num)); num++)
            {
            }
            return GetColumnName(num);
        }

        private bool ColumnExists(string columnName)
        {
            foreach (DataColumn item in extensionSchemaTable.Columns)
            {
                if (item.ColumnName == columnName)
                {
                    return true;
                }
            }
            string[] deletedMembers = DeletedMembers;
            foreach (string text in deletedMembers)
            {
                if (text == columnName)
                {
                    return true;
                }
            }
            return false;
        }

        private string GetColumnName(int i)
        {
            return $"Merkmal{i}";
        }

        /// <summary>
        /// The members are the columns not listed as deleted. Each uses the column name as both its
        /// column and property name, the caption as its display name, and a length of 50. They are
        /// indexed by name.
        /// </summary>
        private void UpdateMembers()
        {
            dynamicMembers = new IndexedEnumerable<string, IItemMember>(from col in extensionSchemaTable.Columns.Cast<DataColumn>()
                                                                       where !DeletedMembers.Contains(col.ColumnName)
                                                                       select new DynamicMember(new ExtensionPropertyDescriptor(col.ColumnName, col.ColumnName, col.Caption), 50), (IItemMember m) => m.Name);
        }
    }
}
