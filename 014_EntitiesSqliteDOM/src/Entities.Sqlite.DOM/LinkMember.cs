/*
 * Shows a member of a sub-item as if it were a member of the owner item. Its name and display name
 * are given to it, and type, length, visibility, read-only state and custom properties come from
 * the linked member. Its PropertyDescriptor first fetches the sub-item through the parent member's
 * descriptor, then applies the linked member's descriptor to that sub-item.
 * CompositionMemberDescription creates one of these for each member of the sub-item type.
 */
using System;
using System.ComponentModel;

namespace RenriNex.Entities
{
   public class LinkMember : IItemMember
   {
      private readonly string name;
      private readonly IItemMember parentMember;
      private readonly IItemMember linkedMember;
      private string displayName;

      public LinkMember(string name, IItemMember parentMember, IItemMember linkedMember, string displayName)
      {
         this.name = name;
         this.parentMember = parentMember;
         this.linkedMember = linkedMember;
         this.displayName = displayName;
      }

      #region IPropDescription Members

      public string DisplayName
      {
         get { return this.displayName; }
      }

      public Type Type
      {
         get { return this.linkedMember.Type; }
      }

      public int MaxLength
      {
         get { return this.linkedMember.MaxLength; }
      }

      public bool IsVisible
      {
         get { return this.linkedMember.IsVisible; }
      }

      public CustomItemMemberProperties CustomProperties
      {
         get { return this.linkedMember.CustomProperties; }
      }

      #endregion

      #region IItemMember Members

      public string Name
      {
         get { return this.name; }
      }

      /// <summary>
      /// Link members are never browsable, unlike the members they point to.
      /// </summary>
      public bool IsBrowsable
      {
         get { return false; }
      }

      public bool IsReadOnly
      {
         get { return this.linkedMember.IsReadOnly; }
      }

      public PropertyDescriptor PropertyDescriptor
      {
         // A new descriptor is created on every access, wrapping the current descriptors of both
         // members.
         get { return new LinkMemberPropertyDescriptor(this.name, this.parentMember.PropertyDescriptor, this.linkedMember.PropertyDescriptor); }
      }

      #endregion

      #region Object Members

      public override string ToString()
      {
         // For example Address_City: System.String -> Address.City.
         return String.Format("{0}: {1} -> {2}.{3}", this.name, this.linkedMember.Type, this.parentMember.Name, this.linkedMember.Name);
      }

      private class LinkMemberPropertyDescriptor : PropertyDescriptor
      {
         private readonly string name;
         private readonly PropertyDescriptor parentPropertyDescriptor;
         private readonly PropertyDescriptor linkedPropertyDescriptor;

         public LinkMemberPropertyDescriptor(string name, PropertyDescriptor parentPropertyDescriptor, PropertyDescriptor linkedPropertyDescriptor)
            : base(name, null)
         {
            this.name = name;
            this.parentPropertyDescriptor = parentPropertyDescriptor;
            this.linkedPropertyDescriptor = linkedPropertyDescriptor;
         }

         /// <summary>
         /// Reports the owner type from the parent descriptor, so data binding treats the linked
         /// value as a property of the owner.
         /// </summary>
         public override Type ComponentType
         {
            get { return this.parentPropertyDescriptor.ComponentType; }
         }

         public override bool IsReadOnly
         {
            get { return this.linkedPropertyDescriptor.IsReadOnly; }
         }

         public override Type PropertyType
         {
            get { return this.linkedPropertyDescriptor.PropertyType; }
         }

         public override bool CanResetValue(object component)
         {
            return this.linkedPropertyDescriptor.CanResetValue(this.GetLinkedComponent(component));
         }

         public override object GetValue(object component)
         {
            return this.linkedPropertyDescriptor.GetValue(this.GetLinkedComponent(component));
         }

         public override void ResetValue(object component)
         {
            this.linkedPropertyDescriptor.ResetValue(this.GetLinkedComponent(component));
         }

         public override void SetValue(object component, object value)
         {
            this.linkedPropertyDescriptor.SetValue(this.GetLinkedComponent(component), value);
         }

         public override bool ShouldSerializeValue(object component)
         {
            return this.linkedPropertyDescriptor.ShouldSerializeValue(this.GetLinkedComponent(component));
         }

         /// <summary>
         /// Returns the sub-item held by the owner. A null sub-item is passed on unchanged to the
         /// linked descriptor.
         /// </summary>
         private object GetLinkedComponent(object component)
         {
            var item = this.parentPropertyDescriptor.GetValue(component);
            return item;
         }
      }
      #endregion
   }
}
