/*
 * Marks a property as a blob member with an optional ColumnName, and creates a
 * BlobMemberDescription for the property it is attached to.
 */
using System.Reflection;

namespace RenriNex.Entities
{
   public class BlobMemberAttribute : MemberAttribute
   {
      #region constructors

      public BlobMemberAttribute()
      {

      }

      #endregion constructors

      #region public properties

      public string ColumnName { get; set; }

      public override MemberDescription CreateMemberDescription(PropertyInfo propInfo)
      {
         return new BlobMemberDescription(propInfo, this);
      }

      #endregion public properties
   }
}
