using System;
using System.Xml.Serialization;

namespace RenriNex.Entities
{
	/// <summary>
	/// A dummy implementation for string fields. With this tool, the property Content of StructuredData is specialized without any restrictions.
	/// </summary>
	[Serializable]
	public class DummyStringFieldConverter : IFieldConverter
	{
		/// <summary>
		/// Is not null
		/// </summary>
		public Type DataColumnType
		{
			get { return typeof (string); }
		}

		Type IFieldConverter.ValueType
		{
			get { return typeof (string); }
		}

		/// <summary>
		/// Values pass through unchanged in both directions, so the column holds exactly the string
		/// the property carries.
		/// </summary>
		object IFieldConverter.ConvertToDbValue(object value)
		{
			return value;
		}

		object IFieldConverter.ConvertFromDbValue(object dbValue)
		{
			return dbValue;
		}

		/// <summary>
		/// Throws <see cref="NotImplementedException" /> in this implementation.
		/// Thats normally is correct because there is no membre refering to this
		/// property.
		/// </summary>
		public string StandardPrefix
		{
			// Any read of this property throws; only the type and conversion members of this
			// converter are usable.
			get { throw new NotImplementedException(); }
		}

		/// <summary>
		/// Throws <see cref="NotImplementedException" /> in this implementation.
		/// Thats normally is correct because there is no membre refering to this
		/// property.
		/// </summary>
		public int StandardLength
		{
			get { throw new NotImplementedException(); }
		}
	}
}
