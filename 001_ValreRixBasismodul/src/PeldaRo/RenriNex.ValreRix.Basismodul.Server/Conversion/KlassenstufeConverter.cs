using System;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
	/// <summary>
	/// Speichert eine <see cref="Klassenstufe"/> als ihren Wert (0 = Bewerber, 1 bis 4); ohne Wert (NULL) ist es ein Bewerber.
	/// </summary>
	[Serializable]
	public class KlassenstufeConverter : IFullFieldConverter
	{
		public Type ValueType
		{
			get { return typeof(Klassenstufe?); }
		}

		public object ConvertToDbValue(object value)
		{
			return value == null ? (object)DBNull.Value : ((Klassenstufe)value).Wert;
		}

		public object ConvertFromDbValue(object dbValue)
		{
			return dbValue == null || dbValue == DBNull.Value ? Klassenstufe.Bewerber : new Klassenstufe(Convert.ToInt32(dbValue));
		}

		public Type DataColumnType
		{
			get { return typeof(int); }
		}

		public string StandardPrefix
		{
			get { return "klassenstufe"; }
		}

		public int StandardLength
		{
			get { return 0; }
		}
	}
}
