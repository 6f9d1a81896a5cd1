/*
 * Wraps one extension column for a single Extension. Name, type and display name come from the
 * ExtensionPropertyDescriptor, and Value reads and writes through that descriptor against the
 * extension's row. The row and table are captured at construction, and ValueChanged is raised when
 * this column of that row changes.
 */
using System;
using System.Data;

namespace RenriNex.Entities
{
    public class ExtensionField
    {
        private readonly ExtensionPropertyDescriptor propertyDescriptor;

        private readonly Extension extension;

        private readonly int maxLength;

        private readonly DataRow row;

        private readonly DataTable table;

        public ExtensionField(ExtensionPropertyDescriptor propertyDescriptor, Extension extension, int maxLength)
        {
            this.propertyDescriptor = propertyDescriptor;
            this.extension = extension;
            this.maxLength = maxLength;
            // Row is captured only once. When the Extension rebuilds its table it creates new
            // ExtensionField instances, and this instance stays bound to the old row and table.
            row = extension.Row;
            table = row.Table;
            table.ColumnChanged += table_ColumnChanged;
        }

        private void table_ColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            if (e.Row == row && e.Column.ColumnName == propertyDescriptor.ColumnName && ValueChanged != null)
            {
                ValueChanged(this, EventArgs.Empty);
            }
        }

        public string Name
        {
            get
            {
                return propertyDescriptor.Name;
            }
        }

        public Type Type
        {
            get
            {
                return propertyDescriptor.PropertyType;
            }
        }

        public string DisplayName
        {
            get
            {
                return propertyDescriptor.DisplayName;
            }
        }

        public object Value
        {
            get
            {
                return propertyDescriptor.GetValue(extension);
            }
            set
            {
                propertyDescriptor.SetValue(extension, value);
            }
        }

        public event EventHandler ValueChanged;

        /// <summary>
        /// Only the name "Value" reports the maximum length given at construction. Any other name
        /// returns -1.
        /// </summary>
        public int GetMaxLength(string propName)
        {
            if (propName == "Value")
            {
                return maxLength;
            }
            return -1;
        }
    }
}
