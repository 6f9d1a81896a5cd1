using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
#if DOTNET
#endif

namespace RenriNex.ValreRix.Basismodul {
    public class LLSFertigManuellViewModel : ViewViewModel
    {
        public LLSFertigManuellViewModel(ViewModel owner) : base(owner) {
            llsContext = Resolve<LLSContext>();

            try {
                var vorschau = llsContext.Vorschau;
                var saveFile = new SaveFileDialogModel(this) {
                    FileName = "ValreRix-LLS-Export.csv",
                    ContentType = "application/octet-stream"
                };

                if (Resolve<IDialogService>().ShowDialog(saveFile) == true) {
                    saveFile.Content.WriteAllLines(vorschau.CsvLines, System.Text.Encoding.UTF8);
                }
                else {
                    Resolve<INavigationService>().BrowseBack();
                }

                CommandBrowseBack = new RelayCommand(p => Resolve<INavigationService>().BrowseBack());
                CommandNextPage = new RelayCommand(p => Resolve<IGraphEdges>().BrowseNextPage());
            }
            catch (LLSGeschlechtMissingException ex) {
                Resolve<IDialogService>().ShowMessageBox(ex.Message, "Achtung", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.None, MessageBoxOptions.None);
                Resolve<INavigationService>().Shutdown();
            }
        }
        #region Property Klassenliste
        public IEnumerable<string> Klassenliste {
            get { return llsContext.Klassenliste; }
        }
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
