using System.Reflection;

namespace RenriNex.Entities
{
    /// <summary>
    /// Many item objects belong to one other item objects. The many side refers to the single side by a member of type <see cref="ItemReference" />.
    /// </summary>
    public class OneToManyMemberAttribute : MemberAttribute
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="relation">Not null</param>
        public OneToManyMemberAttribute(string relation)
        {
            // The field is declared below; declaration order of fields does not matter for this
            // assignment.
            this.relation = relation;
        }

        private readonly string relation;

        /// <summary>
        /// The name of the relation. Not null
        /// </summary>
        public string Relation
        {
            get { return relation; }
        }

        /// <summary>
        /// May be null
        /// </summary>
        public string ColumnName
        {
            // Set through a named attribute argument; stays null when not given.
            get; set;
        }

        /// <summary>
        /// Overriden. Creates a <see cref="OneToManyMemberDescription"/>.
        /// </summary>
        /// <param name="propInfo">Not null</param>
        /// <returns></returns>
        public override MemberDescription CreateMemberDescription(PropertyInfo propInfo)
        {
            // Each mapped property gets its own description holding this attribute.
            return new OneToManyMemberDescription(propInfo, this);
        }
    }
}
