using System;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
	/// <summary>
	/// Speichert ein <see cref="Gender"/> als "m" oder "w".
	/// </summary>
	[Serializable]
	public class GenderConverter : IFieldConverter
	{
		public Type ValueType
		{
			get { return typeof(Gender?); }
		}

		public object ConvertToDbValue(object value)
		{
			return (Gender)value == Gender.m ? "m" : "w";
		}

		public object ConvertFromDbValue(object dbValue)
		{
			return ((string)dbValue).Trim().ToLower() == "w" ? Gender.w : Gender.m;
		}

		public Type DataColumnType
		{
			get { return typeof(string); }
		}

		public string StandardPrefix
		{
			get { return "gender"; }
		}

		public int StandardLength
		{
			get { return 1; }
		}
	}
}
