/*
 * Describes an extension column as a writable, string-typed property of Extension, so
 * component-model consumers can bind to it. Values are read and written on the extension's Row by
 * column name, and a DBNull cell is reported as null.
 */
using System;
using System.ComponentModel;
using System.Data;

namespace RenriNex.Entities
{
    public class ExtensionPropertyDescriptor : PropertyDescriptor
    {
        private readonly string columnName;

        private readonly string name;

        private readonly string displayName;

        /// <summary>
        /// columnName selects the DataRow cell and name is the property name. The schema provider
        /// passes the column name for both.
        /// </summary>
        public ExtensionPropertyDescriptor(string columnName, string name, string displayName)
            : base(name, (Attribute[])null)
        {
            this.columnName = columnName;
            this.name = name;
            this.displayName = displayName;
        }

        public string ColumnName
        {
            get
            {
                return columnName;
            }
        }

        public override bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public override Type ComponentType
        {
            get
            {
                return typeof(Extension);
            }
        }

        public override Type PropertyType
        {
            get
            {
                return typeof(string);
            }
        }

        public override string DisplayName
        {
            get
            {
                return displayName;
            }
        }

        public override bool CanResetValue(object component)
        {
            return true;
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }

        /// <summary>
        /// Reset writes null through SetValue. If the cell already held a value, it is therefore
        /// always assigned.
        /// </summary>
        public override void ResetValue(object component)
        {
            SetValue(component, null);
        }

        /// <summary>
        /// Reading Row may build the extension's table on first use.
        /// </summary>
        public override object GetValue(object component)
        {
            Extension extension = (Extension)component;
            if (extension.Row.IsNull(columnName))
            {
                return null;
            }
            return extension.Row[columnName];
        }

        /// <summary>
        /// An empty cell takes any value except DBNull. A filled cell is written only for null or a
        /// value that differs by Equals. For example, with the cell holding "a", setting "a" does
        /// nothing and setting "b" writes. Skipped writes raise no ColumnChanged, so the Extension
        /// neither rewrites its content nor notifies the item.
        /// </summary>
        public override void SetValue(object component, object value)
        {
            DataRow row = ((Extension)component).Row;
            if (row.IsNull(columnName))
            {
                if (value != DBNull.Value)
                {
                    row[columnName] = value;
                }
            }
            else if (value == null || !value.Equals(row[columnName]))
            {
                row[columnName] = value;
            }
        }
    }
}
