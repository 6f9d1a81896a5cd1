using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using System.Data;
#if DOTNET
#endif

namespace RenriNex.ValreRix.Basismodul {
    public class LLSVorschauViewModel : ViewViewModel
    {
        public LLSVorschauViewModel(ViewModel owner) : base(owner) {
            llsContext = Resolve<LLSContext>();
            try {
                DataTable table = llsContext.Vorschau.ReadCsv();

                this.Columns = table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray();
                this.Data = table.Rows.Cast<DataRow>().Select(row => new LLSVorschauRowIndexer(row)).ToArray();
            }
            catch (LLSGeschlechtMissingException ex) {
                Columns = new string[0];
                Data = new LLSVorschauRowIndexer[0];
                Resolve<IDialogService>().ShowMessageBox(ex.Message, "Achtung", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.None, MessageBoxOptions.None);
                Resolve<INavigationService>().BrowseBack();
            }
            CommandBrowseBack = new RelayCommand(p => Resolve<INavigationService>().BrowseBack());
            CommandNextPage = new RelayCommand(p => Resolve<IGraphEdges>().BrowseNextPage());

        }
        #region Property Columns
        [Remote(Fetch = true)]
        public IEnumerable<string> Columns { get; private set; }
        #endregion
        #region Property Data
        public IEnumerable<LLSVorschauRowIndexer> Data { get; private set; }
        #endregion
        #region Property CommandBrowseBack
        public ICommand CommandBrowseBack { get; private set; }
        #endregion
        #region Property CommandNextPage
        public ICommand CommandNextPage { get; private set; }
        #endregion
        private readonly LLSContext llsContext;
    }
}
