/*
 * Marks a property as a plain column member. An optional length becomes MaxLength, with 0 from the
 * parameterless constructor, and CreateMemberDescription pairs the attribute with its property in
 * a ColumnMemberDescription.
 */
using System;
using System.Reflection;

namespace RenriNex.Entities
{
   public class ColumnMemberAttribute : MemberAttribute
   {
      #region fields

      private readonly Int32 length;

      #endregion fields

      #region constructors

      public ColumnMemberAttribute()
      {
         this.length = 0;
      }

      public ColumnMemberAttribute(Int32 length)
      {
         this.length = length;
      }

      #endregion constructors

      #region public properties

      public string ColumnName { get; set; }

      /// <summary>
      /// ColumnMemberDescription.CreateColumns applies this to string columns only, and only when
      /// it is greater than 0.
      /// </summary>
      public Int32 MaxLength
      {
         get { return this.length; }
      }

      public bool IsLazy { get; set; }

      #endregion public properties

      #region method overrides

      public override MemberDescription CreateMemberDescription(PropertyInfo propInfo)
      {
         return new ColumnMemberDescription(propInfo, this);
      }

      #endregion method overrides
   }
}
