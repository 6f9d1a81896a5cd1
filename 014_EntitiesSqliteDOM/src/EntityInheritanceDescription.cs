using System;

namespace RenriNex.Entities
{
    /// <summary>
    /// Aggregates the type's <see cref="EntityInheritanceAttribute" />, type and TableName information.
    /// </summary>
    public class EntityInheritanceDescription
    {
        private readonly Type type;
        private readonly EntityInheritanceAttribute attribute;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="type">Not null</param>
        /// <exception cref="ArgumentNullException">type is null</exception>
        public EntityInheritanceDescription(Type type)
            : this(type, null)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="type">Not null</param>
        /// <param name="attribute">May be null</param>
        /// <exception cref="ArgumentNullException">type is null</exception>
        public EntityInheritanceDescription(Type type, EntityInheritanceAttribute attribute)
        {
            // attribute may be null; RelationName then derives a name from the two table names.
            this.type = type;
            this.attribute = attribute;
        }

        /// <summary>
        /// The name of the column, that refers to the base table.
        /// </summary>
        public string ColumnName
        {
            // Built from the base type's table name, e.g. base table "Person" gives the column
            // "idPerson".
            get { return string.Format("id{0}", GetTableName(type.BaseType)); }
        }

        /// <summary>
        /// The name of the relation between the two tables.
        /// </summary>
        public string RelationName
        {
            get
            {
                if (attribute != null)
                {
                    return attribute.Relation;
                }
                else
                {
                    // Without an attribute the name is derived, e.g. table "Employee" with base
                    // table "Person" gives "FK_Employee_Person".
                    return string.Format("FK_{0}_{1}", GetTableName(type), GetTableName(type.BaseType));
                }
            }
        }

        /// <summary>
        /// The <see cref="DynamicItemType.TableName" /> of the base table.
        /// </summary>
        public string BaseTableName
        {
            get { return GetTableName(type.BaseType); }
        }

        private string GetTableName(Type type)
        {
            // Falls back to the CLR type name when the type carries no TableNameAttribute.
            TableNameAttribute attribute = AttributeHelper.FindAttribute<TableNameAttribute>(type);
            if (attribute != null)
            {
                return attribute.TableName;
            }
            else
            {
                return type.Name;
            }
        }
    }
}
