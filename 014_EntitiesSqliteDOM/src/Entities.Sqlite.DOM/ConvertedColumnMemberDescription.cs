/*
 * Describes a property stored in one column through a converter. The converter is created lazily,
 * the first time Converter, MaxLength, ColumnName or CreateColumns needs it. The converter's
 * DataColumnType, StandardLength and StandardPrefix decide the column's type, length and default
 * name. Values are copied between items unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.ComponentModel;

namespace RenriNex.Entities
{
   public class ConvertedColumnMemberDescription : MemberDescription
   {
      private readonly ConvertedColumnMemberAttribute attribute;
      private readonly Lazy<IFullFieldConverter> converter;
      private readonly Lazy<PropertyDescriptor> propertyDescriptor;

      /// <summary>
      /// A type that does not implement IFullFieldConverter is cast to IFieldConverter and wrapped
      /// in FieldFullFieldConverter. Either way the type is created through
      /// Activator.CreateInstance, so it needs a public parameterless constructor, and a failed
      /// cast surfaces on the first access to Value.
      /// </summary>
      public static Lazy<IFullFieldConverter> CreateConverter(Type type)
      {
         return new Lazy<IFullFieldConverter>(() =>
            {
               if (!typeof(IFullFieldConverter).IsAssignableFrom(type))
               {
                  var result = new FieldFullFieldConverter((IFieldConverter)Activator.CreateInstance(type));
                  return result;
               }
               return (IFullFieldConverter)Activator.CreateInstance(type);
            });
      }

      public ConvertedColumnMemberDescription(PropertyInfo propInfo, ConvertedColumnMemberAttribute attribute) :
         base(propInfo, attribute)
      {
         this.attribute = attribute;
         this.converter = CreateConverter(attribute.Type);
         this.propertyDescriptor = new Lazy<PropertyDescriptor>(() =>
         {
            var typeDescriptor = TypeDescriptor.GetProperties(this.PropType);
            return typeDescriptor.Find(PropName, false);
         }
         );
      }

      public int MaxLength
      {
         get
         {
            // Comes from the converter, not from the attribute, so reading it creates the
            // converter.
            return Converter.StandardLength;
         }
      }

      public bool IsLazy
      {
         get { return attribute.IsLazy; }
      }

      public IFullFieldConverter Converter
      {
         get { return converter.Value; }
      }

      public Type ConverterType
      {
         get { return attribute.Type; }
      }

      public override IEnumerable<IItemMember> CreateMembers()
      {
         // Looks the property up again by name on ReflectedType, so the member reports the type
         // the description was reflected from.
         yield return new StaticMember(PropInfo.ReflectedType.GetProperty(PropName), attribute, MaxLength);
      }

      public override void CopyItem(ItemBase itemSrc, ItemBase itemDst, Dictionary<ItemBase, ItemBase> mapping)
      {
         PropInfo.SetValue(itemDst, PropInfo.GetValue(itemSrc, null), null);
      }

      private string RealPrefix
      {
         get
         {
            return Converter.StandardPrefix;
         }
      }

      public string ColumnName
      {
         get
         {
            if (attribute.ColumnName == null)
               return RealPrefix == null ? PropName : String.Format("_{0}_{1}", RealPrefix, PropName);
            return attribute.ColumnName;
         }
      }

      public override void CreateColumns(DataTable table)
      {
         var col = new DataColumn(this.ColumnName);
         col.DataType = Converter.DataColumnType;
         // Only string columns receive a length limit, namely the converter's StandardLength.
         if (col.DataType == typeof(String))
            col.MaxLength = Converter.StandardLength;
         table.Columns.Add(col);
      }

      public override void CreateRelations(DataTable table)
      {
      }
   }
}
