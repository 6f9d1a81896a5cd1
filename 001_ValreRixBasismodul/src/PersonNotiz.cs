/*
 * Stores a note as a single string column, Daten, with a change event, on an entity mapped to the
 * PersonNotiz table.
 */
using System;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Notizen zu einem Schüler
    /// </summary>
    [TableName("PersonNotiz")]
    public class PersonNotiz : BasisItem
    {
        string daten;
        /// <summary>
        /// IsVisible=false marks this column as hidden, as Bitmap does for Blob.
        /// </summary>
        [ColumnMember(IsVisible=false)]
        public virtual string Daten
        {
            get { return daten; }
            set { Set(() => Daten, ref daten, value); }
        }
        public virtual event EventHandler DatenChanged
        {
            add { Events.AddHandler(() => Daten, value); }
            remove { Events.RemoveHandler(() => Daten, value); }
        }
    }
}
