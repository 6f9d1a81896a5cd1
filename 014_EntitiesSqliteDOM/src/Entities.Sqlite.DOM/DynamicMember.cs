/*
 * Adapts a PropertyDescriptor to IItemMember. Name, display name, type and read-only state come
 * from the descriptor, and the maximum length comes from the constructor. The member is always
 * visible and browsable.
 */
using System;
using System.ComponentModel;

namespace RenriNex.Entities
{
   public class DynamicMember : IItemMember
   {
      private readonly PropertyDescriptor propertyDescriptor;
      private readonly int maxLength;

      public DynamicMember(PropertyDescriptor propertyDescriptor, int maxLength)
      {
         this.propertyDescriptor = propertyDescriptor;
         this.maxLength = maxLength;
      }

      public string Name
      {
         get { return this.propertyDescriptor.Name; }
      }

      public string DisplayName
      {
         get { return this.propertyDescriptor.DisplayName; }
      }

      public Type Type
      {
         get { return this.propertyDescriptor.PropertyType; }
      }

      public int MaxLength
      {
         get { return this.maxLength; }
      }

      public bool IsVisible
      {
         get { return true; }
      }

      public bool IsBrowsable
      {
         get { return true; }
      }

      public bool IsReadOnly
      {
         get { return this.propertyDescriptor.IsReadOnly; }
      }

      public CustomItemMemberProperties CustomProperties
      {
         // Returns a new empty object on every call, so changes made to the result are not kept.
         get { return new CustomItemMemberProperties(); }
      }

      public PropertyDescriptor PropertyDescriptor
      {
         get { return this.propertyDescriptor; }
      }
   }
}
