/*
 * Base for member attributes. It carries the display name, visibility, browsability and custom
 * properties, and each subclass creates its own MemberDescription for a property. IsVisible starts
 * as true and IsBrowsable as false.
 */
using System;
using System.Reflection;

namespace RenriNex.Entities
{
   public abstract class MemberAttribute : Attribute
   {
      private readonly CustomItemMemberProperties customProperties = new CustomItemMemberProperties();

      public MemberAttribute()
      {
         this.IsVisible = true;
      }

      public virtual string DisplayName { get; set; }

      public bool IsVisible { get; set; }

      public bool IsBrowsable { get; set; }

      public CustomItemMemberProperties CustomProperties
      {
         get { return this.customProperties; }
      }

      public abstract MemberDescription CreateMemberDescription(PropertyInfo propInfo);
   }
}
