/*
 * Layout editing view over the filter's grid: it shows the column chooser and offers a best-fit
 * command that the grid's view carries out.
 */
using RenriNex.ViewModels;
using System.Windows;
using System.Windows.Input;

namespace RenriNex.ValreRix.Basismodul
{
    public class ListenlayoutCoreEditorViewModel : ViewViewModel
    {
        private readonly ListeFilter filter;

        public ListenlayoutCoreEditorViewModel(ViewModel owner, ListeFilter filter) : base(owner)
        {
            this.filter = filter;
            // Nothing in this class collapses the column chooser again.
            this.filter.GridControl.ColumnChooserVisibility = Visibility.Visible;
        }

        public GridControlModel Document
        {
            get
            {
                return filter.GridControl;
            }
        }

        public ICommand CommandBestFit
        {
            get
            {
                return Store.GetCommand(() => CommandBestFit,
                                        () => filter.GridControl.BestFit());
            }
        }
    }
}
