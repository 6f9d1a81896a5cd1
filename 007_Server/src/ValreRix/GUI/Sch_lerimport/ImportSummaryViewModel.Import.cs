using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
    public partial class ImportSummaryViewModel
    {
        private BasisItemContext dataContext;

        /// <summary>
        /// Liest die Zeilen ein (gespeichert mit "Weiter") und zeigt die neuen Schüler im Grid.
        /// </summary>
        private void GridControlUpdate()
        {
            var bewegungen = importContext.Import(dataContext);
            gridControl.ItemsSource = bewegungen.Select(bew => new GridRowViewModel(
                this,
                row => new SchülerBewegungValueViewModel(row, bew),
                row => new SchülerBewegungViewModel(row, bew))).ToList();
            gridControl.ShowLoadingPanel = false;
        }
    }
}
