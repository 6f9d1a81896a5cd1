/*
 * Marks a property whose value is stored through a converter. Type names the converter class,
 * which ConvertedColumnMemberDescription instantiates, and ColumnName and IsLazy are optional.
 */
using System;
using System.Reflection;

namespace RenriNex.Entities
{
   public class ConvertedColumnMemberAttribute : MemberAttribute
   {
      private readonly Type type;

      public ConvertedColumnMemberAttribute(Type type)
      {
         this.type = type;
      }

      public Type Type
      {
         get { return this.type; }
      }

      public string ColumnName { get; set; }

      public bool IsLazy{ get; set; }

      public override MemberDescription CreateMemberDescription(PropertyInfo propInfo)
      {
         return new ConvertedColumnMemberDescription(propInfo, this);
      }
   }
}
