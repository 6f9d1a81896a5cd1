/*
 * Translates two meal-related enums to and from one-letter string codes for database columns,
 * acting as field converters for the entity layer. Writing always yields the lowercase letter.
 * Reading accepts either case, so both spellings in stored rows load the same value.
 */
using System;
using RenriNex.Entities;
namespace RenriNex.ValreRix.Basismodul
{
	/// <summary>
	/// Serializable marks the converter so that it can be serialized together with objects that
	/// reference it.
	/// </summary>
	[Serializable]
	internal class MahlzeitenTeilnahmeConverter : IFieldConverter
	{
		#region IFieldConverter Member

		/// <summary>
		/// value must be a boxed MahlzeitenTeilnahmeEnum; the unboxing cast fails for null or other
		/// types, and an undefined enum number falls to the default branch.
		/// </summary>
		public object ConvertToDbValue(object value)
		{
			switch ((MahlzeitenTeilnahmeEnum) value)
			{
				case MahlzeitenTeilnahmeEnum.Immer: return "i";
				case MahlzeitenTeilnahmeEnum.ImmerAusserFreitags: return "f";
                case MahlzeitenTeilnahmeEnum.Nie: return "n";
				default: throw new ArgumentException("Ungültiges Geschlecht.");
			}
		}

		public object ConvertFromDbValue(object dbValue)
		{
			// A null string matches no case and reaches default, so an empty column throws rather
			// than loading a null enum.
			switch( (string) dbValue )
			{
				case "i":
				case "I":
					return MahlzeitenTeilnahmeEnum.Immer;
				case "f":
				case "F":
					return MahlzeitenTeilnahmeEnum.ImmerAusserFreitags;
                case "n":
                case "N":
                    return MahlzeitenTeilnahmeEnum.Nie;
				default:
					throw new ArgumentException("Ungültige Zeichenfolge für MahlzeitenTeilnahme.");
			}
		}

		public Type ValueType { get { return typeof(MahlzeitenTeilnahmeEnum?); } }

		public Type DataColumnType { get { return typeof(string); } }

	    public string StandardPrefix
	    {
	        get {return null;}
	    }

	    /// <summary>
	    /// One character per value, matching the single-letter codes.
	    /// </summary>
	    public int StandardLength
	    {
	        get {return 1;}
	    }

	    #endregion
	}

    [Serializable]
    internal class MahlzeitenZahlungspflichtigerAuswahlConverter : IFieldConverter
    {
        #region IFieldConverter Member

        /// <summary>
        /// As in the converter above, null and unlisted enum numbers fail here.
        /// </summary>
        public object ConvertToDbValue(object value)
        {
            switch ((MahlzeitenZahlungspflichtigerAuswahl)value)
            {
                case MahlzeitenZahlungspflichtigerAuswahl.Mutter: return "m";
                case MahlzeitenZahlungspflichtigerAuswahl.Vater: return "v";
                case MahlzeitenZahlungspflichtigerAuswahl.Sonstige: return "s";
                case MahlzeitenZahlungspflichtigerAuswahl.Andere: return "a";
                default: throw new ArgumentException("Ungültiges Geschlecht.");
            }
        }

        public object ConvertFromDbValue(object dbValue)
        {
            // A null or unknown code throws, so every stored row must hold one of these eight
            // letters.
            switch ((string)dbValue)
            {
                case "m":
                case "M":
                    return MahlzeitenZahlungspflichtigerAuswahl.Mutter;
                case "v":
                case "V":
                    return MahlzeitenZahlungspflichtigerAuswahl.Vater;
                case "s":
                case "S":
                    return MahlzeitenZahlungspflichtigerAuswahl.Sonstige;
                case "a":
                case "A":
                    return MahlzeitenZahlungspflichtigerAuswahl.Andere;
                default:
                    throw new ArgumentException("Ungültige Zeichenfolge für MahlzeitenZahlungspflichtigerAuswahl.");
            }
        }

        public Type ValueType { get { return typeof(MahlzeitenZahlungspflichtigerAuswahl?); } }

        public Type DataColumnType { get { return typeof(string); } }

        public string StandardPrefix
        {
            get { return null; }
        }

        public int StandardLength
        {
            get { return 1; }
        }

        #endregion
    }
}
