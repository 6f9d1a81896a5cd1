using System;
using System.Linq;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Speichert einen <see cref="StammdatenEintrag"/> als seine Kennung; gelesen wird der Eintrag der Stammdatentabelle (Parameter) des Kontexts.
    /// </summary>
    public class StammdatenEintragConverter : IContextFieldConverter
    {
        public object ConvertToDbValue(object value, ItemContext context, string parameter)
        {
            return value == null ? (object)DBNull.Value : ((StammdatenEintrag)value).Id;
        }

        public object ConvertFromDbValue(object dbValue, ItemContext context, string parameter)
        {
            if (dbValue == null || dbValue == DBNull.Value)
                return null;
            var id = (string)dbValue;
            var tabelle = ((BasisItemContext)context).Stammdaten[parameter];
            return tabelle?.Einträge.FirstOrDefault(eintrag => eintrag.Id == id)
                ?? new StammdatenEintrag { Id = id, Bezeichnung = id };
        }

        public string GetColumnName(string propName)
        {
            return propName;
        }

        public Type ValueType
        {
            get { return typeof(StammdatenEintrag); }
        }

        public Type DataColumnType
        {
            get { return typeof(string); }
        }

        public int StandardLength
        {
            get { return 20; }
        }
    }
}
