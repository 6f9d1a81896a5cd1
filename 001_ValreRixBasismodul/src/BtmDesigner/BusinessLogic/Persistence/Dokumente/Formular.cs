using System;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Inhalt eines Formulars.
    /// </summary>
    public class Formular
    {
        /// <summary>
        /// Both data constructors set this version. The parameterless constructor leaves Version at
        /// 0.
        /// </summary>
        public const int CurrentFormularFormatVersion = 3;
        /// <summary>
        /// FormularFileStorage.SaveToBytes rejects this default, so a form that keeps ".doc" cannot
        /// be written to the file storage.
        /// </summary>
        public const string DefaultDateityp = ".doc";

        /// <summary>
        /// Erstellt ein leeres Formular.
        /// </summary>
        public Formular() { }

		/// <summary>
		/// Erstellt ein leeres Formular mit dem angegebenen Inhalt.
		/// </summary>
		/// <param name="definition">Inhalt in XAML.</param>
        public Formular(String definition)
        {
            // Daten stays null with this constructor.
            Definition = definition;
            Dateityp = DefaultDateityp;
            Version = CurrentFormularFormatVersion;
        }

        /// <summary>
        /// Erstellt ein Formular mit der gegebenen Daten.
        /// </summary>
        /// <param name="definition">Inhalt in XAML.</param>
        /// <param name="daten">Formulardaten als Byte-Array im Format <code>dateityp</code></param>
        /// <param name="dateityp">Formatkennung</param>
        public Formular(String definition, Byte[] daten, String dateityp)
        {
            Daten = daten;
            Dateityp = dateityp;
            Definition = definition;
            Version = CurrentFormularFormatVersion;
        }
        /// <summary>
        /// Version des Formularformats. Aktuell 3.
        /// </summary>
        public int Version
        {
            get;
            set;
        }

        /// <summary>
        /// Inhalt in Xaml.
        /// </summary>
        public String Definition
        {
            get;
            set;
        }

        /// <summary>
        /// Formulardaten als Byte-Array im Format <code>Formular.Dateityp</code>
        /// </summary>
        public Byte[] Daten
        {
            get;
            set;
        }

        /// <summary>
        /// Formatkennung.
        /// </summary>
        public String Dateityp
        {
            get;
            set;
        }
    }
}
