/*
 * Final step of the statistics export. If an output file was produced, it offers the file for
 * download through a save dialog; otherwise it sends the user to the preview page. CommandOk moves
 * on to the next page.
 */
using System.Windows.Input;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
  public class StalaExportSuccessViewModel: RenriNex.ViewModels.ViewViewModel
  {
    public StalaExportSuccessViewModel(RenriNex.ViewModels.ViewModel owner): base(owner)
    {
      if (Resolve<StalaExportContext>().OutputExcelFile != null)
        Delay(() => ShowSaveAsDialog(Resolve<StalaExportContext>().OutputExcelFile));
      else
        NavigationContextHelper.BrowseTo<StalaExportVorschauViewModel>(Resolve<INavigationService>());
    }

    public ICommand CommandOk 
      => Store.GetCommand(() => CommandOk, () => Resolve<IGraphEdges>().BrowseNextPage());

    void ShowSaveAsDialog(string file)
    {
      // The download is always offered as stala.xlsx, whatever the output file's own name. The
      // file is copied only when the dialog returns true, so cancel or null skips it.
      var saveModel = new SaveFileDialogModel(this) { ContentType = "application/octet-stream", FileName = "stala.xlsx" };

      if (Resolve<IDialogService>().ShowDialog(saveModel) == true)
        saveModel.Content.CopyFromFile(file);
    }
  }
}
