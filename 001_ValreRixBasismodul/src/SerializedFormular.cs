using System;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
   /// <summary>
    /// Dieses Item enthält die Serialisierung eines Formulars
    /// Es enthält, wenn nicht verlinkt die Daten sowie den Namen
    /// des Formulars. Ist ein Formular verlinkt, so referenziert es
    /// ein SerializedFormular, das global bekannt ist.
    /// </summary>
    [TableName("SerializedFormular")]
    public class SerializedFormular : BasisItem, IStandardConstructable
    {
        #region Constructors

        protected SerializedFormular()
        {
        }

        #endregion

        /// <summary>
        /// Der Name des Formulars.
        /// Nur eingegeben wenn Daten als global bekannte Formulare gespeichert werden.
        /// Sonst leer für verlinkte Formulare.
        /// </summary>
        string name;
        [ColumnMember(50)]
        public virtual string Name
        {
            get { return name; }
            set { Set(() => Name, ref name, value); }
        }
        public virtual event EventHandler NameChanged
        {
            add { Events.AddHandler(() => Name, value); }
            remove { Events.RemoveHandler(() => Name, value); }
        }
        
        /// <summary>
        /// Der Dateityp
        /// DC3  Dynamic Control Version 3
        /// HandlerAssembly Konstruktor für ein Handler-Objekt
        /// </summary>
        string dateityp;
        [ColumnMember(5)]
        public virtual string Dateityp
        {
            get { return dateityp; }
            set { Set(() => Dateityp, ref dateityp, value); }
        }
        public virtual event EventHandler DateitypChanged
        {
            add { Events.AddHandler(() => Dateityp, value); }
            remove { Events.RemoveHandler(() => Dateityp, value); }
        }

        /// <summary>
        /// Die blockweisen Daten als binäres Objekt in die DB eingefügt
        /// Dieses Feld ist immer leer wenn Daten referenziert werden.
        /// </summary>
        SerializedFormularDaten datenobjekt = new SerializedFormularDaten();
        /// <summary>
        /// The binary data lives in its own item and table, marked Fetch=false. The field
        /// initializer gives every new form its own data item, so Daten and Steuerdaten do not meet
        /// a null datenobjekt.
        /// </summary>
        [CompositionMember("FK_SerializedFormular_Daten", ColumnName="SerializedFormularDaten", Fetch=false)]
        public virtual SerializedFormularDaten Datenobjekt
        {
            get { return datenobjekt; }
            protected set { datenobjekt = value; }
        }

        /// <summary>
        /// Daten and Steuerdaten forward to the data item and have no field or Changed event of
        /// their own. Change notifications for them come from SerializedFormularDaten.
        /// </summary>
        [PropertyMember]
        public virtual byte[] Daten
        {
            get { return datenobjekt.Daten; }
            set { datenobjekt.Daten = value; }
        }

        [PropertyMember]
        public virtual string Steuerdaten
        {
            get { return datenobjekt.Steuerdaten; }
            set { datenobjekt.Steuerdaten = value; }
        }

        /// <summary>
        /// Der Ordner.
        /// Nur eingegeben wenn Daten als global bekannte Formulare gespeichert werden.
        /// Sonst leer für verlinkte Formulare.
        /// </summary>
        string ordner;
        [ColumnMember(100)]
        public virtual string Ordner
        {
            get { return ordner; }
            set { Set(() => Ordner, ref ordner, value); }
        }
        public virtual event EventHandler OrdnerChanged
        {
            add { Events.AddHandler(() => Ordner, value); }
            remove { Events.RemoveHandler(() => Ordner, value); }
        }

        /// <summary>
        /// Creates the copy in txDst's context. The copy gets its own SerializedFormularDaten from
        /// the field initializer, so source and copy do not share a data item.
        /// </summary>
        public virtual void CopyTo(ItemContextTransaction<BasisItemContext> txSrc, ItemContextTransaction<BasisItemContext> txDst)
        {
            var cpy = txDst.Context.Create<SerializedFormular>();
            cpy.Name = Name;
            cpy.Ordner = Ordner;
            cpy.Dateityp = Dateityp;
            // These two assignments land in the copy's data item, which already exists once Create
            // has returned.
            cpy.Daten = Daten;
            cpy.Steuerdaten = Steuerdaten;
        }
    }
}
