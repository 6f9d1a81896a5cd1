using System;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Dieses Item enthält die Serialisierung einer Datenstruktur
    /// Es enthält, wenn nicht verlinkt die Daten.
    /// </summary>
    [TableName("SerializedFormularDaten")]
    public class SerializedFormularDaten : BasisItem
    {
        /// <summary>
        /// Die blockweisen Daten als binäres Objekt in die DB eingefügt
        /// </summary>
        byte[] daten;
        /// <summary>
        /// Holds the serialized blocks of one SerializedFormular, which reaches it through its
        /// composition. ColumnMember gives no length.
        /// </summary>
        [ColumnMember]
        public virtual byte[] Daten
        {
            get { return daten; }
            set { Set(() => Daten, ref daten, value); }
        }
        public virtual event EventHandler DatenChanged
        {
            add { Events.AddHandler(() => Daten, value); }
            remove { Events.RemoveHandler(() => Daten, value); }
        }

        /// <summary>
        /// Stored next to the bytes. SerializedFormular.CopyTo copies it together with Daten.
        /// </summary>
        string steuerdaten;
        [ColumnMember]
        public virtual string Steuerdaten
        {
            get { return steuerdaten; }
            set { Set(() => Steuerdaten, ref steuerdaten, value); }
        }
        public virtual event EventHandler SteuerdatenChanged
        {
            add { Events.AddHandler(() => Steuerdaten, value); }
            remove { Events.RemoveHandler(() => Steuerdaten, value); }
        }
    }
}
