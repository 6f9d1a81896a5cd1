using System;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
	/// <summary>
	/// Speichert die <see cref="Händigkeit"/> als "rechts", "links" oder "beid".
	/// </summary>
	[Serializable]
	public class HändigkeitConverter : IFieldConverter
	{
		public Type ValueType
		{
			get { return typeof(Händigkeit?); }
		}

		public object ConvertToDbValue(object value)
		{
			return ((Händigkeit)value).ToString().ToLower();
		}

		public object ConvertFromDbValue(object dbValue)
		{
			return (Händigkeit)Enum.Parse(typeof(Händigkeit), ((string)dbValue).Trim(), true);
		}

		public Type DataColumnType
		{
			get { return typeof(string); }
		}

		public string StandardPrefix
		{
			get { return "haendigkeit"; }
		}

		public int StandardLength
		{
			get { return 10; }
		}
	}
}
