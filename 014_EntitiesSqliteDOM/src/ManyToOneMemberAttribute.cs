using System.Reflection;

namespace RenriNex.Entities
{
    /// <summary>
    /// Maps a referenced single object on the opposite object. This is not achieved by inverting a relation but by adding a column.
    /// </summary>
    public class ManyToOneMemberAttribute : MemberAttribute
    {
        private readonly string relation;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="relation">Not null</param>
        public ManyToOneMemberAttribute(string relation)
        {
            this.relation = relation;
        }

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
        /// Default false
        /// </summary>
        public bool Fetch
        {
            // False unless set by a named attribute argument.
            get; set;
        }

        /// <summary>
        /// Overriden. Creates a <see cref="ManyToOneMemberDescription"/>.
        /// </summary>
        /// <param name="propInfo">Not null</param>
        /// <returns></returns>
        public override MemberDescription CreateMemberDescription(PropertyInfo propInfo)
        {
            // Each mapped property gets its own description holding this attribute.
            return new ManyToOneMemberDescription(propInfo, this);
        }
    }
}
