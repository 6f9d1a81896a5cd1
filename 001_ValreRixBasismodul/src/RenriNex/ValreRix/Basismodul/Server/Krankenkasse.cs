/*
 * Represents a health insurer stored in table Krankenkasse, with all Institution members;
 * MemberOrder lists Name1 and the address street, postcode and city.
 */
using RenriNex.Entities;


namespace RenriNex.ValreRix.Basismodul
{
	/// <summary>
	/// Krankenkasse
	/// </summary>
	[TableName("Krankenkasse")]
	[MemberOrder("Name1", "Adresse_Strasse", "Adresse_PLZ", "Adresse_Ort")]
	public class Krankenkasse : Institution
	{
		#region Konstruktoren

		protected Krankenkasse() { }

		#endregion
	}
}
