/*
 * Exposes the extension fields of an item type as dynamic members of the owning item. A lazily
 * created ExtensionSchemaProvider supplies the raw members and is shared with every item
 * initialised through InitItem. Each raw member is wrapped in a LinkMember named with its linked
 * property name, and these wrappers are indexed by that name. The schema is not touched until the
 * members, the provider or AddDynamicMember are first used.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenriNex.Entities
{
    public class ExtensionDynamicMemberDescription : IDynamicMemberDescription
    {
        private readonly ExtensionMemberDescription extensionMemberDescription;

        private readonly Lazy<ExtensionSchemaProvider> extensionSchemaProvider;

        private readonly LazyIndexedEnumerable<IItemMember, IItemMember> internalDynamicMembers;

        private readonly LazyIndexedEnumerable<string, IItemMember> dynamicMembers;

        public ExtensionDynamicMemberDescription(ExtensionMemberDescription extensionMemberDescription, ItemType itemType, ItemContext context)
        {
            this.extensionMemberDescription = extensionMemberDescription;
            // The provider is created on first Value access, for the type that declares the
            // extension member.
            extensionSchemaProvider = new Lazy<ExtensionSchemaProvider>(() => new ExtensionSchemaProvider(context, ItemType.GetItemType(extensionMemberDescription.DeclaringType)));
            internalDynamicMembers = new LazyIndexedEnumerable<IItemMember, IItemMember>(LazyEnumerable.ToLazy((Func<IEnumerable<IItemMember>>)(() => extensionSchemaProvider.Value.DynamicMembers)), delegate (IItemMember m)
            {
                // The wrapper pairs the item's extension member with the raw field member and
                // keeps the field's display name.
                return (IItemMember)new LinkMember(extensionMemberDescription.GetLinkPropName(m.Name), itemType.Members[extensionMemberDescription.PropName], m, m.DisplayName);
            }, (Func<IItemMember, bool>)null);
            // A lookup turns the linked name back into the raw field name with GetLinkedPropName,
            // fetches the raw member from the provider, and then fetches that member's wrapper.
            // The third argument tests names with IsLinkPropName.
            dynamicMembers = new LazyIndexedEnumerable<string, IItemMember>(LazyEnumerable.ToLazy((Func<IEnumerable<string>>)(() => internalDynamicMembers.Select((IItemMember m) => m.Name))), (string name) => internalDynamicMembers[extensionSchemaProvider.Value.DynamicMembers[extensionMemberDescription.GetLinkedPropName(name)]], (string name) => extensionMemberDescription.IsLinkPropName(name));
        }

        public ExtensionSchemaProvider ExtensionSchemaProvider
        {
            get
            {
                return extensionSchemaProvider.Value;
            }
        }

        public IIndexedEnumerable<string, IItemMember> DynamicMembers
        {
            get
            {
                return dynamicMembers;
            }
        }

        public void InitItem(ItemBase item)
        {
            // The same Lazy instance is passed to every item, so all of them share one provider
            // and its change event.
            extensionMemberDescription.GetExtension(item).Init(extensionSchemaProvider, item, extensionMemberDescription);
        }

        public void AddDynamicMember(string displayName)
        {
            extensionSchemaProvider.Value.AddMember(displayName);
        }
    }
}
