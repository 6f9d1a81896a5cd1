using System.Reflection;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    public class StammdatenEintragMemberDescription : ContextConvertedColumnMemberDescription
    {
        private readonly StammdatenEintragMemberAttribute attribute;

        public StammdatenEintragMemberDescription(PropertyInfo propInfo, StammdatenEintragMemberAttribute attribute)
            : base(propInfo, attribute, typeof(StammdatenEintragConverter), attribute.StammdatenTableName)
        {
            this.attribute = attribute;
        }

        public override string ColumnName
        {
            get { return attribute.ColumnName ?? base.ColumnName; }
        }

        public string StammdatenTableName
        {
            get { return attribute.StammdatenTableName; }
        }
    }
}
