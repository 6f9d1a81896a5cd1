/*
 * Converts the FgtsTyp enum to one of three lowercase strings for a string database column and
 * back again. As an IFieldConverter it also reports the string column type, the prefix "fgtstyp"
 * and a length of 20.
 */
using System;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
	[Serializable]
	class FgtsTypConverter : IFieldConverter
	{

		public Type ValueType
		{
			get { return typeof(FgtsTyp?); }
		}

		public object ConvertToDbValue(object value)
		{

			// The value is unboxed to FgtsTyp, and any number outside the three named members
			// reaches the default branch and throws.
			switch (((FgtsTyp)value))
			{
				case FgtsTyp.Gebunden:
					return "gebunden";
				case FgtsTyp.Freiwillig:
					return "freiwillig";
				case FgtsTyp.Keine:
					return "keine";
				default:
					throw new ArgumentException(@"Ungültiger FgtsTyp.");
			}

		}//method

		public object ConvertFromDbValue(object dbValue)
		{
			string db = (string)dbValue;
			// Matching ignores case through ToLower, so "Gebunden" or "FREIWILLIG" read back as
			// well; null or any other text falls through to the final ArgumentException.
			if (db != null && db.ToLower( ) == "gebunden")
			{
				return FgtsTyp.Gebunden;
			}
			
			if (db != null && db.ToLower( ) == "freiwillig")
			{
				return FgtsTyp.Freiwillig;
			}
			if (db != null && db.ToLower( ) == "keine")
			{
				return FgtsTyp.Keine;
			}
			throw new ArgumentException(@"Ungültige Zeichenfolge für FgtsTyp.");
		}//method


		public Type DataColumnType
		{
			get { return typeof(string); }
		}

		public string StandardPrefix
		{
			get { return "fgtstyp"; }
		}

		public int StandardLength
		{
			get { return 20; }
		}

	}//class
}//namespace
