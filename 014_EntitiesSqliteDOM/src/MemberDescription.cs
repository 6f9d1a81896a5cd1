using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace RenriNex.Entities
{
    /// <summary>
    /// The base class of a mapped property that refers to an <see cref="ItemBase" />.
    /// </summary>
    public abstract class MemberDescription
    {
        private readonly PropertyInfo propInfo;
        private readonly MemberAttribute attribute;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="propInfo">Not null</param>
        /// <param name="attribute">Not null</param>
        public MemberDescription(PropertyInfo propInfo, MemberAttribute attribute)
        {
            this.propInfo = propInfo;
            this.attribute = attribute;
        }

        /// <summary>
        /// Not null
        /// </summary>
        public PropertyInfo PropInfo
        {
            get { return propInfo; }
        }

        /// <summary>
        /// The name of the mapped property.
        /// </summary>
        public string PropName
        {
            get { return propInfo.Name; }
        }

        /// <summary>
        /// Not null
        /// </summary>
        protected Type PropType
        {
            get { return propInfo.PropertyType; }
        }

        /// <summary>
        /// Not null
        /// </summary>
        protected MemberAttribute Attribute
        {
            get { return attribute; }
        }

        internal Type ObjectType
        {
            // ReflectedType is the type the PropertyInfo was obtained from, which can be a
            // subclass of DeclaringType for inherited properties.
            get { return propInfo.ReflectedType; }
        }

        /// <summary>
        /// Gets the Type of the Type of the mapped item member.
        /// </summary>
        public Type DeclaringType
        {
            // ItemType.DeclaredOnlyMemberDescriptions compares this with the item type to leave
            // out inherited members.
            get { return propInfo.DeclaringType; }
        }

        /// <summary>
        /// Overriden.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("{0}: {1}", propInfo.Name, propInfo.PropertyType);
        }

        /// <summary>
        /// Overriden.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Equality depends on the PropertyInfo alone, so two descriptions of the same property
            // are equal whatever their attribute or subclass.
            return obj is MemberDescription && propInfo == ((MemberDescription) obj).propInfo;
        }

        /// <summary>
        /// Overriden.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Follows the PropertyInfo to stay consistent with Equals; without one it falls back
            // to the reference hash.
            if (propInfo != null)
            {
                return propInfo.GetHashCode();
            }
            else
            {
                return base.GetHashCode();
            }
        }

		/// <summary>
		/// Has to be overidden by derived classes. This method creates an instance of the dynamic member description.
		/// </summary>
		/// <param name="itemType">Not null</param>
		/// <param name="context">Not null</param>
		/// <returns></returns>
        public virtual IDynamicMemberDescription CreateDynamicMemberDescription(ItemType itemType, ItemContext context)
        {
            // Returns null unless a subclass overrides it, so such members get no dynamic
            // description.
            return null;
        }

        /// <summary>
        /// May be overriden by derived classes. Deletes the schema in the database.
        /// </summary>
        /// <param name="tx"></param>
        /// <param name="tableName"></param>
        public virtual void DeleteSchema(ItemContextTransaction tx, string tableName)
        {
        }

        /// <summary>
        /// May be overriden by derived classes. Copies the schema in the database.
        /// </summary>
        /// <param name="txSrc"></param>
        /// <param name="txDst"></param>
        /// <param name="tableNameSrc"></param>
        /// <param name="tableNameDst"></param>
        public virtual void CopySchema(ItemContextTransaction txSrc, ItemContextTransaction txDst, string tableNameSrc,
                                       string tableNameDst)
        {
        }

        /// <summary>
        /// Has to be overriden by derived clases. Initializes the item.
        /// </summary>
        /// <param name="item"></param>
        public virtual void InitItem(ItemBase item)
        {
            
        }

        /// <summary>
        /// Deletes the item.
        /// </summary>
        /// <param name="item"></param>
        public virtual void DeleteItem(ItemBase item)
        {
        }

        /// <summary>
        /// Copies the item- and the mapping dictionary.
        /// </summary>
        /// <param name="itemSrc"></param>
        /// <param name="itemDst"></param>
        /// <param name="mapping"></param>
        public virtual void CopyItem(ItemBase itemSrc, ItemBase itemDst, Dictionary<ItemBase, ItemBase> mapping)
        {
        }

        /// <summary>
        /// May be overriden by derived classes. Creates new columns that a needed to store the mapped information.
        /// </summary>
        /// <param name="table"></param>
        public virtual void CreateColumns(DataTable table)
        {
        }

        /// <summary>
        /// May be overriden by derived classes mapping information with relations. Creates new relations that a needed to store the mapped information.
        /// </summary>
        /// <param name="table"></param>
        public virtual void CreateRelations(DataTable table)
        {
        }

        /// <summary>
        /// Has to be overriden by derived classes. Creates new items.
        /// </summary>
        /// <returns></returns>
        public abstract IEnumerable<IItemMember> CreateMembers();
    }
}
