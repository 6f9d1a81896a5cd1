/*
 * Exposes a real reflected property as an IItemMember. Name and type come from the PropertyInfo,
 * while display name, visibility, browsability and custom properties come from the attribute. The
 * PropertyDescriptor is found through TypeDescriptor on first use and wrapped, so that
 * ComponentType reports ItemBase and resetting and serialization are disabled.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace RenriNex.Entities
{
   public class StaticMember : IItemMember
   {
      private readonly PropertyInfo propInfo;
      private readonly MemberAttribute attribute;
      private readonly int maxLength;
      private readonly Lazy<PropertyDescriptor> propertyDescriptor;

      public StaticMember(PropertyInfo propInfo, MemberAttribute attribute, int maxLength)
      {
         // The PropertyInfo is required; the attribute and the length are stored without checks.
         if (propInfo == null)
            throw new ArgumentNullException("propInfo");
         this.propInfo = propInfo;
         this.attribute = attribute;
         this.maxLength = maxLength;
         this.propertyDescriptor = new Lazy<PropertyDescriptor>(() =>
            {
               // The property must be visible to TypeDescriptor on ReflectedType under its exact
               // name. Otherwise Find returns null and creating the wrapper fails when it reads
               // descriptor.Name.
               var td = TypeDescriptor.GetProperties(propInfo.ReflectedType).Find(propInfo.Name, false);
               return new StaticMemberPropertyDescriptor(td);});
      }

      public string Name
      {
         get { return this.propInfo.Name; }
      }

      public string DisplayName
      {
         // Falls back to the property name when the attribute has no display name.
         get { return this.attribute.DisplayName == null ? this.propInfo.Name : this.attribute.DisplayName; }
      }

      public Type Type
      {
         get { return this.propInfo.PropertyType; }
      }

      public int MaxLength
      {
         get { return this.maxLength; }
      }

      public bool IsVisible
      {
         get { return this.attribute.IsVisible; }
      }

      public bool IsBrowsable
      {
         get { return this.attribute.IsBrowsable; }
      }

      public bool IsReadOnly
      {
         get { return this.propertyDescriptor.Value.IsReadOnly; }
      }

      public CustomItemMemberProperties CustomProperties
      {
         get { return this.attribute.CustomProperties; }
      }

      public PropertyDescriptor PropertyDescriptor
      {
         get { return this.propertyDescriptor.Value; }
      }

      /// <summary>
      /// Forwards get, set, read-only state and property type to the found descriptor. It reports
      /// ItemBase as the component type, and reset and serialization are always off.
      /// </summary>
      private class StaticMemberPropertyDescriptor : PropertyDescriptor
      {
         private readonly PropertyDescriptor descriptor;

         public StaticMemberPropertyDescriptor(PropertyDescriptor descriptor)
            : base(descriptor.Name, null)
         {
            this.descriptor = descriptor;
         }

         public override object GetValue(object component)
         {
            return descriptor.GetValue(component);
         }

         public override void SetValue(object component, object value)
         {
            descriptor.SetValue(component, value);
         }

         public override bool CanResetValue(object component)
         {
            return false;
         }

         public override System.Type ComponentType
         {
            get { return typeof(ItemBase); }
         }

         public override bool IsReadOnly
         {
            get { return descriptor.IsReadOnly; }
         }

         public override System.Type PropertyType
         {
            get { return descriptor.PropertyType; }
         }

         public override void ResetValue(object component)
         {
            // Never reached through CanResetValue, which always returns false.
            throw new NotSupportedException();
         }

         public override bool ShouldSerializeValue(object component)
         {
            return false;
         }
      }       
   }
}
