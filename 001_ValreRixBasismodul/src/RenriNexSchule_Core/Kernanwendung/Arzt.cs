/*
 * Institution subtype for doctors, mapped to table Arzt.
 */
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
	[TableName("Arzt")]
	[MemberOrder("Name1", "Adresse_Strasse", "Adresse_PLZ", "Adresse_Ort")]
	public class Arzt : Institution
	{
		protected Arzt() {}
	}
}
