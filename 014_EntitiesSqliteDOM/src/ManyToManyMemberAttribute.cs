using System.Reflection;

namespace RenriNex.Entities
{
    /// <summary>
    /// Many item objects belong to many other item objects. The relation is stored in a pivot table.
    /// </summary>
    public class ManyToManyMemberAttribute : MemberAttribute
    {
        private readonly string relation;
        private readonly string indRelation;
        private readonly string pivotTableName;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="relation">Not null</param>
        /// <param name="indRelation">Not null</param>
        /// <param name="pivotTableName">May be null</param>
        public ManyToManyMemberAttribute(string relation, string indRelation, string pivotTableName)
        {
            // Relation and IndRelation name the two directions of the link; pivotTableName is
            // optional and stored as given.
            this.relation = relation;
            this.indRelation = indRelation;
            this.pivotTableName = pivotTableName;
        }

        /// <summary>
        /// The name of the relation. Not null
        /// </summary>
        public string Relation
        {
            get { return relation; }
        }

        /// <summary>
        /// The name of the opposite direction relation. Not null
        /// </summary>
        public string IndRelation
        {
            get { return indRelation; }
        }

        /// <summary>
        /// The name of the pivoting table. May be null.
        /// </summary>
        public string PivotTableName
        {
            get { return pivotTableName; }
        }

        /// <summary>
        /// Default false
        /// </summary>
        public bool IsInverse { get; set; }

        /// <summary>
        /// Overriden. Creates a <see cref="ManyToManyMemberDescription"/>.
        /// </summary>
        /// <param name="propInfo">Not null</param>
        /// <returns></returns>
        public override MemberDescription CreateMemberDescription(PropertyInfo propInfo)
        {
            // The description receives this attribute and with it every setting, including
            // IsInverse assigned by a named argument after construction.
            return new ManyToManyMemberDescription(propInfo, this);
        }
    }
}
