/*
 * Stores a Picture as its raw bytes in a byte[] column and wraps those bytes in a new Picture on
 * read, reporting no standard prefix and a length of -1.
 */
using System;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
	[Serializable]
	public class PictureFieldConverter : IFieldConverter
	{
		public Type ValueType
		{
			get { return typeof(Picture); }
		}

		public Type DataColumnType
		{
			get { return typeof(byte[]); }
		}

		public string StandardPrefix
		{
			get { return null; }
		}

		public int StandardLength
		{
			get { return -1; }
		}

		public object ConvertToDbValue(object value)
		{
			return ((Picture)value).Bytes;
		}

		public object ConvertFromDbValue(object dbValue)
		{
			return new Picture((byte[])dbValue);
		}
	}
}
