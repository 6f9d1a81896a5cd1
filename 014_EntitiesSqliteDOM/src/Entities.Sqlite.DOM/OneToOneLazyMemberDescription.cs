using System.Collections.Generic;
using System.Reflection;

namespace RenriNex.Entities
{
   /// <summary>
   /// A lazy one-to-one member: the item shares its id with the referenced item.
   /// </summary>
   public class OneToOneLazyMemberDescription : MemberDescription
   {
      public OneToOneLazyMemberDescription(PropertyInfo propInfo, MemberAttribute attribute) :
         base(propInfo, attribute)
      {
      }

      public override IEnumerable<IItemMember> CreateMembers()
      {
         yield return new StaticMember(PropInfo, Attribute, -1);
      }
   }
}
