/*
 * Declares one read-only flag, SaveToVorgegebene, exposed by formular option implementers.
 */
using RenriNex.ViewModels;
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;

namespace RenriNex.ValreRix.Basismodul
{
    public interface IFormularOptions
    {
        bool SaveToVorgegebene { get; }
    }
}
