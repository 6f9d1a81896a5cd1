/*
 * Describes a plain property that has one StaticMember with a maximum length of 0. It bridges a
 * matching change event on the item to the item's property-changed notification.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace RenriNex.Entities
{
   public class PropertyMemberDescription : MemberDescription
   {
      public PropertyMemberDescription(PropertyInfo propInfo, PropertyMemberAttribute attribute) :
         base(propInfo, attribute)
      {
      }

      public override IEnumerable<IItemMember> CreateMembers()
      {
         yield return new StaticMember(PropInfo, this.Attribute, 0);
      }

      public override void InitItem(ItemBase item)
      {
         // If the item type has an event named PropName plus Changed, for example TotalChanged for
         // Total, each raise of it calls RaisePropertyChanged(PropName). The event must accept an
         // EventHandler.
         var eventInfo = item.GetType().GetEvent(String.Format("{0}Changed", PropName));
         if (eventInfo != null)
            eventInfo.AddEventHandler(item, new EventHandler((sender, e) => item.RaisePropertyChanged(PropName)));
      }
   }
}
