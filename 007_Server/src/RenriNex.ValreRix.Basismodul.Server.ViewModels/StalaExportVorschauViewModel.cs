/*
 * Preview page of the statistics export. When the input file is available, its constructor builds
 * the workbook in StalaExportContext; otherwise it shows a notice and sends the user to
 * StalaWorkflow. Sheets exposes that workbook's sheets for display, and CommandNextPage opens the
 * export page, which needs the sheets built here.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
  public class StalaExportVorschauViewModel: RenriNex.ViewModels.ViewViewModel
  {
    public StalaExportVorschauViewModel(RenriNex.ViewModels.ViewModel owner): base(owner)
    {
      var stalaExportContext = Resolve<StalaExportContext>();

      if (stalaExportContext.IsExcelFileAvailable)
        stalaExportContext.CreateWorkbook();
      else
      {
        Resolve<IDialogService>().ShowMessageBox("Die Statistikdatei für dieses Schuljahr ist nicht installiert. Bitte beachten Sie die Hinweise über die Verfügbarkeit auf unserer Homepage.", "Hinweis", MessageBoxButton.OK, MessageBoxImage.Information);
        NavigationContextHelper.BrowseTo<StalaWorkflow>(Resolve<INavigationService>());
      }
    }

    /// <summary>
    /// The context is resolved on every read, so this returns the sheets of whatever workbook the
    /// context holds at that moment.
    /// </summary>
    public List<ExportExcelSheet> Sheets => Resolve<StalaExportContext>().Workbook.Sheets;

    public ICommand CommandBrowseBack
      => Store.GetCommand(() => CommandBrowseBack, () => Resolve<INavigationService>().BrowseBack());

    public ICommand CommandNextPage => Store.GetCommand(() => CommandNextPage, () => NavigationContextHelper.BrowseTo<StalaExportViewModel>(Resolve<INavigationService>()));
  }
}
