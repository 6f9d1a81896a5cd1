using System;
using System.Reflection;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Ein Feld, das einen <see cref="StammdatenEintrag"/> der genannten Stammdatentabelle hält; gespeichert wird dessen Kennung.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class StammdatenEintragMemberAttribute : MemberAttribute
    {
        public StammdatenEintragMemberAttribute(string stammdatenTableName)
        {
            StammdatenTableName = stammdatenTableName;
        }

        public string StammdatenTableName { get; }

        public string ColumnName { get; set; }

        public override MemberDescription CreateMemberDescription(PropertyInfo propInfo)
        {
            return new StammdatenEintragMemberDescription(propInfo, this);
        }
    }
}
