namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Die Wurzel der Feldausdrücke eines Formulars ("Empfänger.…", "System.…"), siehe <see cref="IFormularDefinition.CreateScope"/>.
    /// </summary>
    public interface IFormularScope
    {
        SystemObject System { get; }
        BasisItemContext Context { get; }
    }
}
