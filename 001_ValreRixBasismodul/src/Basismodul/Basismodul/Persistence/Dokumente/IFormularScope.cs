namespace RenriNex.ValreRix.Basismodul
{
	/// <summary>
	/// Die Wurzel der Feldpfade eines Formulars (z.B. "Context.Schule.Schulname", "Empfänger.Schüler.Name"),
	/// erzeugt von der Formulardefinition für einen Empfänger.
	/// </summary>
	public interface IFormularScope
	{
	}
}
