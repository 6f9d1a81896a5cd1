using System;
using System.Collections.Generic;
using System.Linq;

namespace RenriNex.Entities
{
    /// <summary>
    /// The mapped metadata of an <see cref="ItemBase"/> type.
    /// </summary>
    public class ItemType : IItemType
    {
	    /// <summary>
	    /// Shared across threads; read and written only under the lock in GetItemType.
	    /// </summary>
	    private static readonly Dictionary<Type, ItemType> cache = new Dictionary<Type, ItemType>();
	    private readonly Type type;
        private readonly string tableName;
        private readonly EntityInheritanceDescription inheritanceDescription;
        private readonly IIndexedEnumerable<string, MemberDescription> memberDescriptions;
        private readonly IIndexedEnumerable<string, MemberDescription> declaredOnlyMemberDescriptions;
        private readonly IIndexedEnumerable<string, IItemMember> members;
        private readonly IIndexedEnumerable<string, IItemMember> visibleMembers;

        /// <summary>
        /// Gets a cached item type-information by a type.
        /// </summary>
        /// <param name="type">Not null</param>
        /// <returns>Is not null</returns>
        /// <exception cref="ArgumentNullException">type==null</exception>
        /// <exception cref="InvalidOperationException">No ItemType for this type;- the type has no Tablename.</exception>
        /// <exception cref="ArgumentException">type is not an ItemBase type</exception>
        public static ItemType GetItemType(Type type)
        {
			// A type without its own table resolves to the nearest base type that has one, so such
			// subclasses share their base's ItemType.
			if (AttributeHelper.FindAttribute<TableNameAttribute>(type) == null)
			{
				return GetItemType(type.BaseType);
			}
			// The constructor runs inside the lock, so each mapped type is built only once.
			lock (cache)
			{
				if (!cache.ContainsKey(type))
				{
					cache.Add(type, new ItemType(type));
				}
				return cache[type];
			}
        }

        /// <summary>
        /// Gets the mapped table name of a type.
        /// </summary>
        /// <param name="type">May be null</param>
        /// <returns>May be null</returns>
        public static string GetTableName(Type type)
        {
            return GetItemType(type).TableName;
        }

        internal static void Create(Type type)
        {
            GetItemType(type);
        }

        internal ItemType(Type type)
        {
            this.type = type;
            var tableNameAttr = AttributeHelper.FindAttribute<TableNameAttribute>(type);
            tableName = tableNameAttr.TableName;
            // An inheritance description exists only when the direct base type has its own table;
            // a present EntityInheritanceAttribute supplies the relation name.
            if (AttributeHelper.FindAttribute<TableNameAttribute>(type.BaseType) != null)
            {
                EntityInheritanceAttribute attribute = AttributeHelper.FindAttribute<EntityInheritanceAttribute>(type);
                if (attribute != null)
                {
                    inheritanceDescription = new EntityInheritanceDescription(type, attribute);
                }
                else
                {
                    inheritanceDescription = new EntityInheritanceDescription(type);
                }
            }

            var members = new List<MemberDescription>();
            var memberList = new List<IItemMember>();
            // Non-public properties are included. Only those with a MemberAttribute become
            // members, and one description may yield several members.
            foreach (var propInfo in MemberAttributeHelper.GetPropertiesIncludingNonPublic(type))
            {
                var attribute = AttributeHelper.FindAttribute<MemberAttribute>(propInfo);
                if (attribute != null)
                {
                    var memberDescription = attribute.CreateMemberDescription(propInfo);
                    members.Add(memberDescription);
                    memberList.AddRange(memberDescription.CreateMembers());
                }
            }

            memberDescriptions = new IndexedEnumerable<string, MemberDescription>(
                members,
                delegate(MemberDescription memberDescription) { return memberDescription.PropName; });
            // Members inherited from base types are left out by matching DeclaringType to this
            // type.
            declaredOnlyMemberDescriptions = new IndexedEnumerable<string, MemberDescription>(
                memberDescriptions.Where(m => m.PropInfo.DeclaringType == type),
                m => m.PropName);

            foreach (var member in memberList)
            {
                foreach (var attribute in MemberAttributeHelper.FindAllCustomMemberPropertyAttributes(type))
                {
                    if (attribute.PropName == member.Name)
                    {
                        // Custom property attributes of this type are copied onto the members
                        // whose Name equals the attribute's PropName.
                        member.CustomProperties[attribute.CustomPropertyName] = attribute.CustomPropertyValue;
                    }
                }
            }

            this.members = new IndexedEnumerable<string, IItemMember>(memberList, member => member.Name);
            // The subset with IsVisible true, in the same order as Members.
            visibleMembers = new IndexedEnumerable<string, IItemMember>(memberList.Where(member => member.IsVisible),
                                                                  member => member.Name);
        }

        #region properties
        /// <summary>
        /// The mapped type. Not null
        /// </summary>
        public Type Type
        {
            get { return type; }
        }

        /// <summary>
        /// The mapped database tablename of the type.
        /// </summary>
        public string TableName
        {
            get { return tableName; }
        }

        /// <summary>
        /// Maps the inheritance behavior of the type. Null, if not present.
        /// </summary>
        public EntityInheritanceDescription InheritanceDescription
        {
            get { return inheritanceDescription; }
        }

        /// <summary>
        /// All <see cref="MemberDescription" />s by property name
        /// </summary>
        public IIndexedEnumerable<string, MemberDescription> MemberDescriptions
        {
            get { return memberDescriptions; }
        }

        /// <summary>
        /// Reads only <see cref="MemberDescriptions"/> with <see cref="MemberDescription.DeclaringType"/>== <see cref="Type"/>.
        /// </summary>
        public IIndexedEnumerable<string, MemberDescription> DeclaredOnlyMemberDescriptions
        {
            get { return declaredOnlyMemberDescriptions; }            
        }

        /// <summary>
        /// All <see cref="IItemMember"/>s. Not null
        /// </summary>
        public IIndexedEnumerable<string, IItemMember> Members
        {
            get { return members; }
        }

        /// <summary>
        /// All <see cref="IItemMember" />s where <see cref="IItemMember.IsVisible"/>==true. Not null
        /// </summary>
        public IIndexedEnumerable<string, IItemMember> VisibleMembers
        {
            get { return visibleMembers; }
        }

        /// <summary>
        /// Gets a value indicating if this item type inherits from another item type.
        /// </summary>
        public bool HasBaseType
        {
            get { return inheritanceDescription != null; }
        }
        #endregion

        #region methods
        /// <summary>
        /// Finds an <see cref="IItemMember" /> by its property name. Returns null if not found.
        /// </summary>
        /// <param name="name">May be null</param>
        /// <returns></returns>
        public IItemMember FindMember(string name)
        {
            return members[name];
        }

        /// <summary>
        /// Gets the reference type of this item type.
        /// </summary>
        /// <returns>Is not null</returns>
        public ItemTypeReference GetReference()
        {
            // Holds only the simple type name, which ItemMetadata.GetType matches against the
            // managed types.
            return new ItemTypeReference(type.Name);
        }
        #endregion
    }
}
