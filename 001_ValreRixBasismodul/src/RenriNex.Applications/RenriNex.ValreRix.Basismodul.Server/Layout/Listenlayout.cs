/*
 * Holds a saved list layout as an XML-serializable object: grid columns, sorting, title,
 * orientation, margins and paper size. It also upgrades layouts written in older formats to
 * version 4. Margins live in one System.Drawing.Printing.Margins object, in hundredths of an inch,
 * and reach XML only through the four MarginXxxM attributes in millimetres. Replacing Landscape,
 * Margins or PaperSizeName raises PageSettingsChanged. Edits through the per-edge properties
 * change the shared Margins object in place and raise nothing. ListenlayoutDBStorage runs
 * ConvertToCurrentVersion on every layout it hands out.
 */
using System;
using System.Xml.Serialization;
using System.Drawing.Printing;
using System.Xml;

namespace RenriNex.ValreRix.Basismodul
{
    [XmlRoot]
    public class Listenlayout
    {
        /// <summary>
        /// Sets defaults that deserialization then overwrites attribute by attribute. Creating
        /// Margins here is what gives the MarginXxxM setters an object to write into while XML is
        /// read. The Margins is a new copy of the NormalMargins values, so later edits never change
        /// the shared preset.
        /// </summary>
        public Listenlayout()
        {
            this.Version = CurrentVersion;
            this.Landscape = true;
            this.Margins = 
                new Margins(
                    ListenlayoutPageSettings.NormalMargins.Left,
                    ListenlayoutPageSettings.NormalMargins.Right,
                    ListenlayoutPageSettings.NormalMargins.Top,
                    ListenlayoutPageSettings.NormalMargins.Bottom);
            this.PaperSizeName = "A4";
        }

        /// <summary>
        /// Stored format number; a document carrying this attribute replaces the CurrentVersion set
        /// by the constructor, and ConvertToCurrentVersion reads it.
        /// </summary>
        [XmlAttribute]
        public int Version { get; set; }
        [XmlAttribute]
        public string Definition { get { return definition; } set { definition = value; } }

        [XmlElement]
        public GridLayout GridLayout { get; set; }

        [XmlAttribute]
        public DateTime LastWriteAccess { get; set; }
        [XmlAttribute]
        public string ListenTitel { get; set; }

        private bool landscape;
        [XmlAttribute]
        public bool Landscape
        {
            get { return landscape; }
            set
            {
                landscape = value;
                // Raised after the field is stored, so handlers already see the new value.
                if (PageSettingsChanged != null)
                    PageSettingsChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Converts hundredths of an inch to millimetres (value times 25.4 / 100), so the default
        /// 100 reads as 25.4. The setter reverses this and truncates with the int cast: 10.0 mm
        /// gives 39.37, stored as 39, which reads back as 9.906. The other three MarginXxxM
        /// properties follow the same rule for their edge.
        /// </summary>
        [XmlAttribute]
        public double MarginLeftM
        {
            get {
                return Margins.Left*MmPerInch / HiPerInch; 
            }
            set {
                Margins.Left = (int)(value / MmPerInch * HiPerInch);
            }
        }
        /// <summary>
        /// Typ wie bei XPS
        /// </summary>
        [XmlAttribute]
        public double MarginTopM{
            get
            {
                return Margins.Top*MmPerInch / HiPerInch; 
            }
            set
            {
                Margins.Top = (int)(value / MmPerInch * HiPerInch);
            }
        }
        [XmlAttribute]
        public double MarginRightM
        {
            get
            {
                return Margins.Right*MmPerInch / HiPerInch; 
            }
            set
            {
                Margins.Right = (int)(value / MmPerInch * HiPerInch);
            }
        }
        [XmlAttribute]
        public double MarginBottomM
        {
            get
            {
                return Margins.Bottom*MmPerInch / HiPerInch; 
            }
            set
            {
                Margins.Bottom = (int)(value / MmPerInch * HiPerInch);
            }
        }
        /// <summary>
        /// Not written to XML; divides by PixelPerInch (96) instead of HiPerInch, so a stored 96
        /// reads as 25.4 and setting 25.4 stores 96.
        /// </summary>
        [XmlIgnore]
        public double MarginLeft
        {
            get { return Margins.Left*MmPerInch/PixelPerInch; }
            set { Margins.Left = (int) ((value/MmPerInch)*PixelPerInch); }
        }
        [XmlIgnore]
        public double MarginTop
        {
            get { return Margins.Top*MmPerInch/PixelPerInch; }
            set { Margins.Top = (int) ((value/MmPerInch)*PixelPerInch); }
        }
        [XmlIgnore]
        public double MarginRight
        {
            get { return Margins.Right*MmPerInch/PixelPerInch; }
            set { Margins.Right = (int) ((value/MmPerInch)*PixelPerInch); }
        }
        [XmlIgnore]
        public double MarginBottom
        {
            get { return Margins.Bottom*MmPerInch/PixelPerInch; }
            set { Margins.Bottom = (int) ((value/MmPerInch)*PixelPerInch); }
        }

        /// <summary>
        /// Millimetres per inch, hundredths per inch (the unit Margins uses) and pixels per inch at
        /// 96 DPI.
        /// </summary>
        public const double MmPerInch = 25.4, HiPerInch = 100.0, PixelPerInch = 96.0;

        private Margins margins;

        /// <summary>
        /// Ignored by XML because the MarginXxxM attributes carry the values. Assigning a new
        /// instance raises PageSettingsChanged; changing a field of the existing instance does not.
        /// </summary>
        [XmlIgnore]
        public Margins Margins 
        {
            get { return margins; }
            set
            {
                margins = value;
                if (PageSettingsChanged != null)
                    PageSettingsChanged(this, EventArgs.Empty);
            } 
        }

        public event EventHandler PageSettingsChanged;

        private string paperSizeName;
        [XmlAttribute]
        public string PaperSizeName
        {
            get { return paperSizeName; }
            set
            {
                paperSizeName = value;
                if (PageSettingsChanged != null)
                    PageSettingsChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Resolved on every read; null when PaperSizeName is not a registered size, and Find
        /// throws on a null name.
        /// </summary>
        public ListenlayoutPaperSize PaperSize
        {
            get { return ListenlayoutPaperSize.Find(PaperSizeName); }
        }

        private string definition;

        public const int CurrentVersion = 4;

        /// <summary>
        /// Upgrades in place and returns the same instance. The steps are separate ifs in ascending
        /// order, so a version 1 layout passes through every step up to 4. Version 4 or any unknown
        /// number comes back unchanged. Versions 1 and 3 need a non-null GridLayout, and the
        /// renames touch only Columns and SortInfoItems.
        /// </summary>
        public Listenlayout ConvertToCurrentVersion()
        {
            if (Version == 1)
            {
                foreach (var cl in GridLayout.Columns)
                {
                    if (cl.ColumnName == "Schüler_BeginnSchulpflicht")
                        cl.ColumnName = "Schüler_BeginnSchulpflichtTatsächlich";
                    if (cl.ColumnName == "Schüler_DatumEinschulung")
                        cl.ColumnName = "Schüler_DatumEinschulungTatsächlich";
                }
                foreach (var si in GridLayout.SortInfoItems)
                {
                    if (si.ColumnName == "Schüler_BeginnSchulpflicht")
                        si.ColumnName = "Schüler_BeginnSchulpflichtTatsächlich";
                    if (si.ColumnName == "Schüler_DatumEinschulung")
                        si.ColumnName = "Schüler_DatumEinschulungTatsächlich";
                }

                Version = 2;
            }

            // Step 2 to 3 changes no data, only the number.
            if (Version == 2)
            {
                Version = 3;
            }

            if (Version == 3)
            {
                foreach (var cl in GridLayout.Columns)
                {
                    if (cl.ColumnName == "Schüler_TelefonPrivatVater")
                        cl.ColumnName = "Schüler_Vater_Adresse_TelefonPrivat";
                    if (cl.ColumnName == "Schüler_TelefonPrivatMutter")
                        cl.ColumnName = "Schüler_Mutter_Adresse_TelefonPrivat";

                    // The prefix rename keeps the rest of the name, so Schüler_AdresseVater plus
                    // any suffix becomes Schüler_Vater_Adresse plus the same suffix; Replace
                    // rewrites every occurrence, not only the leading one.
                    if (cl.ColumnName.StartsWith("Schüler_AdresseVater"))
                        cl.ColumnName = cl.ColumnName.Replace("Schüler_AdresseVater", "Schüler_Vater_Adresse");
                    if (cl.ColumnName.StartsWith("Schüler_AdresseMutter"))
                        cl.ColumnName = cl.ColumnName.Replace("Schüler_AdresseMutter", "Schüler_Mutter_Adresse");
                }
                foreach (var si in GridLayout.SortInfoItems)
                {
                    if (si.ColumnName == "Schüler_TelefonPrivatVater")
                        si.ColumnName = "Schüler_Vater_Adresse_TelefonPrivat";
                    if (si.ColumnName == "Schüler_TelefonPrivatMutter")
                        si.ColumnName = "Schüler_Mutter_Adresse_TelefonPrivat";

                    if (si.ColumnName.StartsWith("Schüler_AdresseVater"))
                        si.ColumnName = si.ColumnName.Replace("Schüler_AdresseVater", "Schüler_Vater_Adresse");
                    if (si.ColumnName.StartsWith("Schüler_AdresseMutter"))
                        si.ColumnName = si.ColumnName.Replace("Schüler_AdresseMutter", "Schüler_Mutter_Adresse");
                }

                Version = 4;
            }

            return this;
        }
    }
}
