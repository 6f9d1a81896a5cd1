/*
 * Stored record for one extension table: its name, the DataTable XML schema text and a
 * semicolon-separated list of deleted column names, together with Id and Version.
 */
using System;

namespace RenriNex.Entities
{
    public class ExtensionSchema
    {
        public virtual int Id
        {
            get;
            set;
        }

        public virtual int Version
        {
            get;
            set;
        }

        public virtual string TableName
        {
            get;
            set;
        }

        public virtual string Schema
        {
            get;
            set;
        }

        public virtual string DeletedFields
        {
            get;
            set;
        }
    }
}
