/*
 * Steps through the data mappings of the shared student import context one at a time and shows
 * each of them as an ImportSourceTargetMappingViewModel. The index field is the current position.
 * The back and next commands move it and leave the page through navigation once it falls below
 * zero or reaches DataMappingCount. Without a loaded table the constructor goes back to the file
 * chooser, and with no mappings it moves straight on to the next page.
 */
using System.ComponentModel;
using System.Windows.Input;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
    public class ImportDataMappingViewModel : ViewViewModel
    {
        private readonly ImportSchülerContext importContext;
        /// <summary>
        /// Runs from -1, which means leave backwards, to DataMappingCount, which means go forward;
        /// only values in between are shown.
        /// </summary>
        private int index = 0;

        public ImportDataMappingViewModel(ViewModel owner)
            : base(owner)
        {
            importContext = Resolve<ImportSchülerContext>();
            
            CommandBrowseBack = new RelayCommand(p =>
            {
                // Example: at index 0, going back gives -1, so the previous page is shown instead
                // of a mapping.
                index--;
                if(index>=0)
                {
                    UpdateMapping();
                }
                else
                {
                    Resolve<INavigationService>().BrowseBack();
                }
            });

            CommandNextPage = new RelayCommand(p =>
            {
                try
                {
                    // The finally block moves to the next mapping even when this save fails with a
                    // VersionException and the user has been told.
                    importContext.SaveMapping();
                }
                catch (System.VersionException)
                {
                    // We don't want the import to fail entirely
                    Resolve<IDialogService>().ShowMessageBox("Die gespeicherten Zuordnungen wurden mit einer neueren Programmversion erstellt. Die geänderte Zuordnung kann daher nicht gespeichert werden.", "Fehler", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
                finally
                {
                    index++;
                    // Example: with 3 mappings, going next from index 2 gives 3, which is not
                    // below 3, so the workflow moves to the next page.
                    if(index < importContext.DataMappingCount)
                    {
                        UpdateMapping();
                    }
                    else
                    {
                        Resolve<IGraphEdges>().BrowseNextPage();
                    }
                }
            });
            
            // The commands are created before this guard, so they exist even when the constructor
            // returns early.
            if (importContext.Table == null)
            {
                NavigationContextHelper.BrowseTo<ImportFileChooserViewModel>(Resolve<INavigationService>());
                return;
            }
            
            // The mappings are refreshed before their count is read below.
            importContext.UpdateDataMappings();
            
            if(importContext.DataMappingCount>0)
            {
                UpdateMapping();
            }
            else
            {
                Resolve<IGraphEdges>().BrowseNextPage();
            }
        }
        
        [Remote(Fetch=true)]
        public ICommand CommandNextPage { get; }
        
        [Remote(Fetch=true)]
        public ICommand CommandBrowseBack { get; }

        [Remote(Fetch=true)]
        public ImportSourceTargetMappingViewModel Mapping { get; set; }

        private void UpdateMapping()
        {
            // An index with no mapping instance sets Mapping to null, and the view then shows no
            // mapping.
            var mapping = importContext.GetDataMappingInstance(index);
            if (mapping != null)
            {
                Mapping = new ImportSourceTargetMappingViewModel(this, mapping);
            }
            else
            {
                Mapping = null;
            }
            // Mapping is an auto-property, so its change is raised here by hand.
            RaisePropertyChanged(new PropertyChangedEventArgs(nameof(Mapping)));
        }
    }
}
