using System;

namespace RenriNex.ValreRix.Basismodul
{
	/// <summary>
	/// Ein eigenes Formular, wie es der Formulareditor auflistet.
	/// </summary>
	public class FormularClientInfo
	{
		public string Name { get; set; }

		public DateTime LastWriteAccess { get; set; }
	}
}
