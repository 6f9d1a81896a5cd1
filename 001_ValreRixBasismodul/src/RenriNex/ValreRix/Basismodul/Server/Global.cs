using System;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Einstellungen, die für alle Mandanten gelten (ein einziger Datensatz, <see cref="BasisItemContext.Global"/>).
    /// </summary>
    [Serializable]
    [TableName("Global")]
    public class Global : BasisItem, IStandardConstructable
    {
        private string import;

        /// <summary>Die Einstellungen des Schülerimports (<see cref="ImportSettings"/> als JSON).</summary>
        [ColumnMember(IsVisible = false)]
        public virtual string Import
        {
            get { return import; }
            set { Set(() => Import, ref import, value); }
        }

        public virtual event EventHandler ImportChanged
        {
            add { Events.AddHandler(() => Import, value); }
            remove { Events.RemoveHandler(() => Import, value); }
        }
    }
}
