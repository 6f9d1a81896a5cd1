/*
 * Keeps one item's values for user-defined fields in a single-row DataTable, and stores that table
 * as XML text in content. The column layout comes from a shared ExtensionSchemaProvider. Init must
 * run first to supply the provider, the owning item and the member description. The table and its
 * ExtensionField wrappers are built lazily by the indexer, Fields, GetDisplayName or Row. Editing
 * a cell rewrites content and notifies the owning item under the linked property name. When the
 * provider's members change, the table is rebuilt from the new schema plus the stored content, and
 * FieldsChanged is raised.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;

namespace RenriNex.Entities
{
    public class Extension
    {
        private Lazy<ExtensionSchemaProvider> schemaProvider;

        private ItemBase item;

        private ExtensionMemberDescription extensionMemberDescription;

        private string content;

        private DataTable table;

        private DataRow row;

        private IndexedEnumerable<string, ExtensionField> fields;

        public event EventHandler FieldsChanged;

        public Extension()
        {
        }

        private string Content
        {
            get
            {
                return content;
            }
            set
            {
                content = value;
            }
        }

        internal void Init(Lazy<ExtensionSchemaProvider> schemaProvider, ItemBase item, ExtensionMemberDescription extensionMemberDescription)
        {
            this.schemaProvider = schemaProvider;
            this.item = item;
            this.extensionMemberDescription = extensionMemberDescription;
        }

        /// <summary>
        /// A null fields marks an extension that has not been built yet. Only the first call builds
        /// the table and subscribes to schema changes, because CreateTable always leaves fields
        /// set.
        /// </summary>
        private void InitFields()
        {
            if (fields == null)
            {
                CreateTable();
                schemaProvider.Value.DynamicMembersChanged += schemaProvider_SchemaChanged;
            }
        }

        /// <summary>
        /// This changes the provider's schema, which is shared by every Extension of the item type.
        /// Instances subscribed to DynamicMembersChanged then rebuild their tables.
        /// </summary>
        public void AddField(string displayName)
        {
            schemaProvider.Value.AddMember(displayName);
        }

        public void RenameField(string fieldName, string newDisplayName)
        {
            schemaProvider.Value.RenameMember(fieldName, newDisplayName);
        }

        public void DeleteField(string fieldName)
        {
            schemaProvider.Value.DeleteMember(fieldName);
        }

        private void schemaProvider_SchemaChanged(object sender, EventArgs e)
        {
            CreateTable();
        }

        /// <summary>
        /// The handler is detached from the old table first, so edits to that table no longer
        /// rewrite content or notify the item.
        /// </summary>
        private void CreateTable()
        {
            if (table != null)
            {
                table.ColumnChanged -= table_ColumnChanged;
            }
            table = schemaProvider.Value.CreateExtensionSchemaTable();
            if (!string.IsNullOrEmpty(content))
            {
                try
                {
                    using (TextReader textReader = new StringReader(content))
                    {
                        table.ReadXml(textReader);
                    }
                }
                catch (XmlException)
                {
                    // If content cannot be parsed, the table starts with one blank row. content
                    // keeps the old text until the next cell edit overwrites it.
                    table.Rows.Add(table.NewRow());
                }
                catch (FormatException)
                {
                    table.Rows.Add(table.NewRow());
                }
            }
            else
            {
                table.Rows.Add(table.NewRow());
            }
            // All reads and writes use this first row only.
            row = table.Rows[0];
            table.ColumnChanged += table_ColumnChanged;
            // Each new ExtensionField reads Row while it is being constructed. table is already
            // assigned by then, so Row does not start another CreateTable.
            IEnumerable<ExtensionField> enumerable = schemaProvider.Value.DynamicMembers.Select((IItemMember m) => new ExtensionField((ExtensionPropertyDescriptor)m.PropertyDescriptor, this, m.MaxLength));
            fields = new IndexedEnumerable<string, ExtensionField>(enumerable, (ExtensionField f) => f.Name);
            if (FieldsChanged != null)
            {
                FieldsChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Changes to rows other than the tracked one are ignored. For the tracked row, the whole
        /// table is serialized again on every cell change.
        /// </summary>
        private void table_ColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            if (e.Row == row)
            {
                using (TextWriter textWriter = new StringWriter())
                {
                    table.WriteXml(textWriter);
                    content = textWriter.ToString();
                }
                // The item receives the linked name for the column, as built by GetLinkPropName,
                // rather than the raw column name.
                item.RaisePropertyChanged(extensionMemberDescription.GetLinkPropName(e.Column.ColumnName));
            }
        }

        public object this[string name]
        {
            get
            {
                InitFields();
                return fields[name].Value;
            }
            set
            {
                InitFields();
                fields[name].Value = value;
            }
        }

        public string GetDisplayName(string fieldName)
        {
            InitFields();
            return fields[fieldName].DisplayName;
        }

        public IEnumerable<ExtensionField> Fields
        {
            get
            {
                InitFields();
                return fields;
            }
        }

        /// <summary>
        /// When no table exists yet, this builds one without subscribing to schema changes. After
        /// that, fields is non-null, so InitFields will not subscribe either.
        /// </summary>
        internal DataRow Row
        {
            get
            {
                if (table == null)
                {
                    CreateTable();
                }
                return row;
            }
        }

        /// <summary>
        /// The target's fields are built first so its schema subscription is in place. The copied
        /// content is then loaded by a second CreateTable. The target must already have been given
        /// a provider through Init.
        /// </summary>
        internal void CopyTo(Extension extension)
        {
            extension.InitFields();
            extension.Content = Content;
            extension.CreateTable();
        }
    }
}
