using RenriNex.Entities;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Warnung!: Dieses Element nicht umbenennen!
    /// Wird zum gegenseitigen Erkennen von Client-Server-Assemblies verwendet.
    /// (siehe auch interop-Modell-Assembly)
    /// </summary>
    public class Anchor
    {

    }
}
