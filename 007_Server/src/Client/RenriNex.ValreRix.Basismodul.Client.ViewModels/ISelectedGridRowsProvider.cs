/*
 * Exposes the selected grid rows as GridRowViewModel items.
 */
using System.Collections.Generic;

using RenriNex.ViewModels;
using RenriNex.ValreRix.Platform;

namespace RenriNex.ValreRix.Basismodul
{
    public interface ISelectedGridRowsProvider
    {
        IEnumerable<GridRowViewModel> SelectedItems { get; }
    }
}
