using System;

namespace RenriNex.ValreRix.Basismodul
{
	/// <summary>
	/// Ein eigenes Formular, wie es der Formulareditor in der Liste zum Speichern anzeigt (JSON).
	/// </summary>
	public class FormularClientInfo
	{
		public string Name { get; set; }

		public DateTime LastWriteAccess { get; set; }
	}
}
