using System;

namespace RenriNex.Entities
{
	/// <summary>
	/// The database has a version this application can not use.
	/// </summary>
	public class DatabaseVersionException : Exception
	{
		public DatabaseVersionException()
			: base("Die Datenbank hat eine Version, die von dieser Programmversion nicht unterstützt wird.")
		{
		}

		public DatabaseVersionException(string message)
			: base(message)
		{
		}
	}
}
