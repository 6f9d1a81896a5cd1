using System;
using System.Text;
using RenriNex.Entities;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Dieses Item enthält die Serialisierung eines Layouts für eine
    /// Listenübersicht.
    /// Es enthält, wenn nicht verlinkt die Daten sowie den Namen
    /// des Layouts zum Wiedererkennen. Ist ein Layout verlinkt, so referenziert es
    /// ein SerializedListenlayout, das global bekannt ist.
    /// </summary>
    [TableName("SerializedListenlayout")]
    public class SerializedListenlayout : BasisItem, IStandardConstructable
    {
        #region Constructors

        protected SerializedListenlayout()
        {
        }

        #endregion

        /// <summary>
        /// Der Inhalt des Formulars XML-serialisiert.
        /// </summary>
        string xml;
        [ColumnMember]
        public virtual string Xml
        {
            get { return xml; }
            set { Set(() => Xml, ref xml, value); }
        }
        public virtual event EventHandler XmlChanged
        {
            add { Events.AddHandler(() => Xml, value); }
            remove { Events.RemoveHandler(() => Xml, value); }
        }

        /// <summary>
        /// Der Name des Formulars.
        /// Nur eingegeben wenn Daten als global bekannte Formulare gespeichert werden.
        /// Sonst leer für verlinkte Formulare.
        /// </summary>
        string name;
        [ColumnMember(50), Remote]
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
        /// Eigenschaftsüberlagerung für den(dessen Deserialiser abhängigen) Inhalt.
        /// </summary>
        public virtual Listenlayout Listenlayout
        {
            // The XML is read twice. First it is read as FormatIndependentListenlayout only for
            // its version, then as the current Listenlayout type.
            get
            {
                // Versionsprüfung.
                int version = XmlHelper.Deserialize<FormatIndependentListenlayout>(Xml).Version;
                // Layouts stored by a newer version are rejected rather than deserialized into the
                // older type.
                if (version > Listenlayout.CurrentVersion)
                    throw new VersionException();

                // Migration von Version 0 nach Version 1.
                if (version == 0)
                {
                    // Reading has a side effect: a version 0 layout has its Xml replaced by the
                    // converted text through the Xml setter. Only 0 is migrated; versions from 1
                    // up to CurrentVersion are read as stored.
                    Xml = Listenlayout0To1.Convert(Xml);
                }

                return XmlHelper.Deserialize<Listenlayout>(Xml);
            }
            set
            {
                // Replaces the whole XML text with the serialized value.
                Xml = XmlHelper.Serialize(value);
            }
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
        /// Copies into txDst's context. Xml is copied as stored, without the version check or
        /// migration done by Listenlayout.
        /// </summary>
        public virtual void CopyTo(ItemContextTransaction<BasisItemContext> txSrc, ItemContextTransaction<BasisItemContext> txDst)
        {
            SerializedListenlayout cpy = txDst.Context.Create<SerializedListenlayout>();
            cpy.Name = Name;
            cpy.Xml = Xml;
            cpy.Ordner = Ordner;
        }
    }
}
