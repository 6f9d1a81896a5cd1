using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace RenriNex.Entities
{
	/// <summary>
	/// The <see cref="ItemType"/> of a type in a certain <see cref="ItemContext"/>: its static members and the
	/// dynamic members (e.g. the fields of an <see cref="Extension"/>) defined in the context's database.
	/// </summary>
	public class DynamicItemType : IItemType
	{
		private readonly ItemType itemType;
		private readonly IDynamicMemberDescription[] dynamicMemberDescriptions;
		private readonly IIndexedEnumerable<string, IItemMember> members;
		private readonly IIndexedEnumerable<string, IItemMember> visibleMembers;

		public DynamicItemType(ItemType itemType, ItemContext context)
		{
			this.itemType = itemType;
			dynamicMemberDescriptions = itemType.MemberDescriptions
				.Select(memberDescription => memberDescription.CreateDynamicMemberDescription(itemType, context))
				.Where(dynamicMemberDescription => dynamicMemberDescription != null)
				.ToArray();
			members = new MemberEnumerable(itemType.Members, dynamicMemberDescriptions);
			visibleMembers = new MemberEnumerable(itemType.VisibleMembers, dynamicMemberDescriptions);
		}

		public Type Type
		{
			get { return itemType.Type; }
		}

		public string TableName
		{
			get { return itemType.TableName; }
		}

		public IEnumerable<IDynamicMemberDescription> DynamicMemberDescriptions
		{
			get { return dynamicMemberDescriptions; }
		}

		public IIndexedEnumerable<string, IItemMember> Members
		{
			get { return members; }
		}

		public IIndexedEnumerable<string, IItemMember> VisibleMembers
		{
			get { return visibleMembers; }
		}

		public IIndexedEnumerable<string, MemberDescription> MemberDescriptions
		{
			get { return itemType.MemberDescriptions; }
		}

		public IItemMember FindMember(string name)
		{
			return members[name];
		}

		public ItemTypeReference GetReference()
		{
			return itemType.GetReference();
		}

		/// <summary>
		/// The static members followed by the current dynamic members.
		/// </summary>
		private class MemberEnumerable : IIndexedEnumerable<string, IItemMember>
		{
			private readonly IIndexedEnumerable<string, IItemMember> staticMembers;
			private readonly IDynamicMemberDescription[] dynamicMemberDescriptions;

			public MemberEnumerable(IIndexedEnumerable<string, IItemMember> staticMembers, IDynamicMemberDescription[] dynamicMemberDescriptions)
			{
				this.staticMembers = staticMembers;
				this.dynamicMemberDescriptions = dynamicMemberDescriptions;
			}

			public IItemMember this[string name]
			{
				get
				{
					return staticMembers[name]
						?? dynamicMemberDescriptions.Select(d => d.DynamicMembers[name]).FirstOrDefault(m => m != null);
				}
			}

			public IEnumerator<IItemMember> GetEnumerator()
			{
				return staticMembers.Concat(dynamicMemberDescriptions.SelectMany(d => d.DynamicMembers)).GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
		}
	}
}
