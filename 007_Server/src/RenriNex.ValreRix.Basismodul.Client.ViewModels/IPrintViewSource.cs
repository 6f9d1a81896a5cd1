/*
 * Declares CreatePdf, which returns the generated document as a byte array.
 */
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
    public interface IPrintViewSource
    {
        byte[] CreatePdf();
    }
}
