/*
 * Marks a property that holds a single sub-item stored in another table, named by the relation
 * given to the constructor. Fetch starts as true. DisplayName is blocked here, because the names
 * of the linked members are built from DisplayNamePrefix instead.
 */
using System;
using System.Reflection;

namespace RenriNex.Entities
{
   public class CompositionMemberAttribute : MemberAttribute
   {
      #region constructors

      public CompositionMemberAttribute(String relation)
      {
         this.relation = relation;
         this.Fetch = true;
      }

      #endregion constructors

      #region public properties

      public string ColumnName { get; set; }

      public string Relation
      {
         get { return this.relation; }
      }

      public bool Fetch { get; set; }

      public string DisplayNamePrefix
      {
         get { return this.displayNamePrefix; }
         set { this.displayNamePrefix = value; }
      }

      /// <summary>
      /// Always null. Setting it throws, so a DisplayName given in the attribute usage fails when
      /// the attribute is instantiated.
      /// </summary>
      public override string DisplayName
      {
         get
         {
            return null;
         }
         set
         {
            throw new InvalidOperationException("DisplayName von CompositionMember kann nicht gesetzt werden.");
         }
      }

      #endregion public properties

      #region methods

      public override MemberDescription CreateMemberDescription(PropertyInfo propInfo)
      {
         return new CompositionMemberDescription(propInfo, this);
      }

      #region fields

      private readonly String relation;
      /// <summary>
      /// Null by default. CompositionMemberDescription formats it into each link display name, and
      /// a null prefix formats as an empty string.
      /// </summary>
      private string displayNamePrefix;

      #endregion fields

      #endregion methods
   }
}
