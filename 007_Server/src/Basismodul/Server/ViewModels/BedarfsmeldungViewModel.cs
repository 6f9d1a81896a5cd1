/*
 * Runs the Bedarfsmeldung export as soon as the view model is constructed. It resolves the context
 * that builds the workbook and hands it to an ExcelExporter that targets the "Statistik" folder
 * under the data directory. Exporter messages are posted back to the captured synchronization
 * context and appended to Log. The temporary file is then offered through a save dialog. Any
 * failure is logged and shown to the user as a message box instead of being thrown.
 */
using System;
using System.Collections.ObjectModel;
using RenriNex.ViewModels;
using System.Windows.Input;
using RenriNex.Remoting.Server;
using RenriNex.ValreRix.Platform;
using Newtonsoft.Json;
using System.Threading;
using System.IO;
using System.Printing;
using System.Windows;
using System.IO.Compression;
using System.Diagnostics.Eventing.Reader;
using ClosedXML.Excel;
using ClosedXML.Excel.CalcEngine;

namespace RenriNex.ValreRix.Basismodul
{
  public class BedarfsmeldungViewModel : ViewViewModel
  {
    public ObservableCollection<string> Log {get;} = new ObservableCollection<string>();

    private readonly object excelLock = new object();
    private readonly object syncRoot = new object();

    public BedarfsmeldungViewModel(ViewModel owner)
      :base(owner)
    {
      var context = Resolve<BedarfsmeldungContext>();

      // Captured here so that log callbacks from other threads add to Log on the constructing
      // thread's context. The code assumes such a context exists.
      SynchronizationContext syncContext = SynchronizationContext.Current!;
      ExcelExporter exporter = new ExcelExporter(context.Workbook, s =>
      {
        syncContext.Invoke(() =>
        {
          Log.Add(s);
        });
      }, Path.Combine(Resolve<FileSystemService>().DatenDirectory, "Statistik"));

      CommandCancel = new RelayCommand(p=>
      {
        // The exporter's Cancel flag is written under syncRoot before navigating back.
        lock (syncRoot)
        {
          exporter.Cancel = true;
        }
        Resolve<INavigationService>().BrowseBack();
      });

      try
      {
        string tempFile = exporter.CreateExcelFile();

        SaveFileDialogModel dialog = new SaveFileDialogModel(this)
        {
          ContentType = "application/octet-stream",
          FileName = "Bedarfsmeldung.xlsx"
        };
        bool? result = Resolve<IDialogService>().ShowDialog(dialog);
        // The file is copied only on an explicit confirmation; false or null skips the copy.
        if (result == true)
          dialog.Content.CopyFromFile(tempFile);
      }
      catch (Exception ex)
      {
        ServerRepository.LogException(ex);
        Resolve<IDialogService>().ShowMessageBox("Bei der Erstellung der Excel-Datei ist ein Fehler aufgetreten:\n" + ex.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
      }
    }
    public override void Dispose()
    {
      base.Dispose();
    }

    public ICommand CommandCancel {get;}
  }
}
