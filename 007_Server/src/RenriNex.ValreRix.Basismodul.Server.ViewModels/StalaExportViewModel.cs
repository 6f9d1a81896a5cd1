/*
 * Runs the statistics Excel export while the page is being built. With a non-empty workbook and an
 * available input file, it writes the output file, stores its path in the shared
 * StalaExportContext and moves to the success page, which reads that path. An empty workbook sends
 * the user to the preview page, which builds the workbook. A missing input file shows a notice and
 * goes back. Export errors are logged and reported, and the page stays open.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
  public class StalaExportViewModel: RenriNex.ViewModels.ViewViewModel
  {
    readonly BasisItemContext context;
    readonly FileSystemService fileSystemService;
    readonly StalaExportContext stalaContext;
    /// <summary>
    /// Captured in the constructor so that exporter log messages are passed back to this context
    /// before Log is changed.
    /// </summary>
    readonly SynchronizationContext syncContext;
    readonly object excelLock = new object();
    /// <summary>
    /// Guards the exporter's Cancel flag, which CommandCancel sets.
    /// </summary>
    readonly object syncRoot = new object();

    readonly StalaExcelExporter exporter;

    public ObservableCollection<string> Log { get; } = new ObservableCollection<string>();

    public StalaExportViewModel(RenriNex.ViewModels.ViewModel owner): base(owner)
    {
      context = Resolve<BasisItemContext>();
      fileSystemService = Resolve<FileSystemService>();
      stalaContext = Resolve<StalaExportContext>();
      syncContext = SynchronizationContext.Current;
      var session = Resolve<BrowserSessionState>();

      // The log callback inserts each message at index 0, so the newest message appears first.
      exporter = new StalaExcelExporter(stalaContext.Workbook, s => SynchronizationContextHelper.Invoke(syncContext, () => Log.Insert(0, s)) , stalaContext.InputExcelFile);

      // Zero sheets means the workbook has not been built yet; the preview page builds it through
      // CreateWorkbook.
      if (stalaContext.Workbook.Sheets.Count > 0)
      {
        if (stalaContext.IsExcelFileAvailable)
        {
          try
          {
            // CreateExcelFile runs synchronously inside the constructor. Its path must be stored
            // before navigating, because the success page reads OutputExcelFile in its own
            // constructor.
            stalaContext.OutputExcelFile = exporter.CreateExcelFile();
            NavigationContextHelper.BrowseTo<StalaExportSuccessViewModel>(Resolve<INavigationService>());
          }
          catch (Exception x)
          {
            ServerRepository.LogException(x);

            Resolve<IDialogService>().ShowMessageBox($"Bei der Erstellung der Excel-Datei ist ein Fehler aufgetreten:\n{x.Message}", "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
          }
        }
        else
        {
          Resolve<IDialogService>().ShowMessageBox("Die Statistikdatei für dieses Schuljahr ist nicht installiert. Bitte beachten Sie die Hinweise über die Verfügbarkeit auf unserer Homepage.", "Hinweis", MessageBoxButton.OK, MessageBoxImage.Information);
          Resolve<INavigationService>().BrowseBack();
        }
      }
      else
      {
        NavigationContextHelper.BrowseTo<StalaExportVorschauViewModel>(Resolve<INavigationService>());
      }

      CommandCancel = new RelayCommand(p =>
                                       {
                                         lock (syncRoot)
                                           exporter.Cancel = true;

                                         Resolve<INavigationService>().BrowseBack();
                                       });
    }

    public override void Dispose()
    {
      base.Dispose();
    }

    public ICommand CommandCancel { get; }
  }
}
