/*
 * Edits a list layout. The constructor resolves the layout, its id, the filter and the grid model,
 * sets the grid's display options, loads the filter's rows, and binds a title text box to the
 * layout. Commands change page settings, navigate, export to Excel, and save. A save writes to
 * file storage when the SaveToVorgegebene option is set and to database storage otherwise. A
 * system layout is always routed through Save As, so it gets a new name first. On navigating away,
 * ProcessClosing compares the edited layout with the stored copy and asks whether to save.
 */
using System;
using System.Windows;
using System.Windows.Input;
using RenriNex.Bind;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using RenriNex.ValreRix.Platform;
using System.IO;

namespace RenriNex.ValreRix.Basismodul
{
  public class ListenlayoutEditorViewModel : ViewViewModel, IRemoteFetchHint
  {
    private readonly Listenlayout layout;

    private readonly ListenlayoutId layoutId;

    private readonly ListeFilter filter;

    private readonly GridControlModel gridControl;

    private readonly ListenlayoutCoreEditorViewModel coreEditor;

    private readonly IDokumentStorage<Listenlayout> dbStorage;

    private readonly IDokumentStorage<Listenlayout> fileStorage;

    private readonly bool saveToVorgegebene;

    private readonly StringTextBoxModel listenTitel;

    /// <summary>
    /// Only the file branch of Save sets this flag, and SaveOrSaveAs reads it to report a failed
    /// file write as Cancel.
    /// </summary>
    private bool lastSaveFailed;

    public ListenlayoutEditorViewModel(ViewModel owner)
      : base(owner)
    {
      var service = Resolve<ListenlayoutStorageService>();
      this.fileStorage = service.FileStorage;
      this.dbStorage = service.DBStorage;

      // This is read once, so the choice between file storage and database storage holds for the
      // whole life of this view model.
      this.saveToVorgegebene = Resolve<UserCommandLineOptions>().SaveToVorgegebene;
      this.layout = Resolve<Listenlayout>();
      this.filter = Resolve<ListeFilter>();

      this.gridControl = Resolve<GridControlModel>();
      this.gridControl.ShowAutoFilterRow = true;
      this.gridControl.ShowFilterPanel = true;
      this.gridControl.ShowGroupPanel = true;
      this.gridControl.NavigationStyle = GridControlNavigationStyle.Row;
      this.gridControl.ShowTotalSummary = true;
      this.gridControl.ShowVerticalLines = true;
      this.gridControl.ShowIndicator = false;
      this.gridControl.ShowPageMargin = true;

      // Loads the grid rows before the core editor is created over the same filter.
      this.filter.UpdateItemsSource();
      this.coreEditor = new ListenlayoutCoreEditorViewModel(this, this.filter);

      var layoutId = Resolve<ListenlayoutId>();
      this.layoutId = layoutId;

      this.listenTitel = new StringTextBoxModel(this);
      // Text box edits land on layout.ListenTitel, which IsDirty compares and both save paths
      // store.
      this.listenTitel.BindValue().ToSource(layout, x => x.ListenTitel);

      // Every navigation from this page passes its event args to ProcessClosing, which may set
      // Cancel.
      this.Resolve<INavigationService>().Navigating += (sender, e) => ProcessClosing(e);
    }

    public GridControlModel GridControl
    {
      get { return this.gridControl; }
    }

    public ListeFilter GridControlModel
    {
      get { return this.filter; }
    }

    public ListenAcl Acl
    {
      get { return this.Resolve<ListenAcl>(); }
    }

    public StringTextBoxModel ListenTitel
    {
      get { return this.listenTitel; }
    }

    public ICommand CommandPageSettings
    {
      get
      {
        return this.Store.GetCommand(() => this.CommandPageSettings, () =>
        {
          // The dialog works on a copy of the three page fields; the layout itself is only changed
          // inside the callback passed to the dialog.
          var pageSettings = new ListenlayoutPageSettings()
          {
            Landscape = this.layout.Landscape,
            Margins = this.layout.Margins,
            PaperSizeName = this.layout.PaperSizeName
          };

          Resolve<IDialogService>().ShowDialog(new PageSettingsViewModel(this, pageSettings, () =>
          {
            this.layout.Landscape = pageSettings.Landscape;
            this.layout.Margins = pageSettings.Margins;
            this.layout.PaperSizeName = pageSettings.PaperSizeName;
          }));
        });
      }
    }

    public ListenlayoutCoreEditorViewModel CoreEditor
    {
      get { return this.coreEditor; }
    }

    public ICommand CommandBrowseBack
    {
      get
      {
        return this.Store.GetCommand(() => this.CommandBrowseBack, () =>
          {
            var navigationService = Resolve<INavigationService>();
            navigationService.BrowseBack();
          });
      }
    }

    public ICommand CommandEdit
    {
      get
      {
        return this.Store.GetCommand(() => this.CommandEdit, () => Resolve<INavigationService>().BrowseTo<ListenDatenEditorViewModel>(null));
      }
    }

    public ICommand CommandNextPage
    {
      get
      {
        return this.Store.GetCommand(() => this.CommandNextPage, () =>
        {
          // Copies the current title text to the grid's PrintTitel before moving on to the next
          // page.
          this.gridControl.PrintTitel = this.ListenTitel.Value;
          Resolve<IGraphEdges>().BrowseNextPage();
        });
      }
    }

    public ICommand CommandSave
    {
      get { return this.Store.GetCommand(() => this.CommandSave, () => this.SaveOrSaveAs()); }
    }

    /// <summary>
    /// Returns Yes or Cancel, and ProcessClosing uses that result. A non-system layout is saved
    /// under the grid name. In database mode nothing sets lastSaveFailed, so that path yields Yes
    /// unless an exception is thrown.
    /// </summary>
    private MessageBoxResult SaveOrSaveAs()
    {
      if (!this.layoutId.IsSystem)
      {
        this.Save(this.gridControl.Name);
        return this.lastSaveFailed ? MessageBoxResult.Cancel : MessageBoxResult.Yes;
      }
      else
      {
        return this.SaveAs();
      }
    }

    public ICommand CommandSaveAs
    {
      get { return this.Store.GetCommand(() => this.CommandSaveAs, () => this.SaveAs()); }
    }

    /// <summary>
    /// In file mode only an IOException is caught; it is shown as a message and recorded in
    /// lastSaveFailed. The database branch has no catch, so its exceptions reach the caller.
    /// </summary>
    private void Save(string name)
    {
      if (this.saveToVorgegebene)
      {
        try
        {
          this.lastSaveFailed = false;
          this.SaveFile(name);
        }
        catch (IOException exc)
        {
          this.lastSaveFailed = true;
          this.Resolve<IDialogService>().ShowMessageBox(exc.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Hand);
        }
      }
      else
      {
        this.layout.LastWriteAccess = DateTime.Now;
        // Takes a snapshot of the grid's current state into the layout before it is stored.
        this.layout.GridLayout = this.gridControl.SaveToGridLayout();

        this.dbStorage.SetContent(name, this.layout);
      }
    }
    
    /// <summary>
    /// The dialog is prefilled with the current grid name. Only a true result saves; false or null
    /// gives Cancel. Clearing IsSystem means later saves of this layout go straight to Save instead
    /// of opening the dialog again.
    /// </summary>
    private MessageBoxResult SaveAs()
    {
      if (this.saveToVorgegebene)
      {
        return this.SaveAsFile();
      }

      var dialogModel = new SaveDokumentDialogModel(this, this.dbStorage);
      dialogModel.DokumentName = this.gridControl.Name;
      var dialogResult = this.Resolve<IDialogService>().ShowDialog(dialogModel);
      if (dialogResult == true)
      {
        this.gridControl.Name = dialogModel.DokumentName;

        this.layoutId.IsSystem = false;
        this.layoutId.Name = dialogModel.DokumentName;

        this.Save(this.gridControl.Name);
        return MessageBoxResult.Yes;
      }

      return MessageBoxResult.Cancel;
    }

    /// <summary>
    /// Unlike SaveAs, this leaves layoutId.IsSystem unchanged, so a system layout opens the dialog
    /// on every save. The names are set before the write, so they keep the new value even when the
    /// write throws and Cancel is returned.
    /// </summary>
    private MessageBoxResult SaveAsFile()
    {
      var dialogModel = new SaveDokumentDialogModel(this, this.fileStorage);
      dialogModel.DokumentName = this.gridControl.Name;
      var dialogResult = this.Resolve<IDialogService>().ShowDialog(dialogModel);
      if (dialogResult == true)
      {
        try
        {
          this.gridControl.Name = dialogModel.DokumentName;
          this.layoutId.Name = dialogModel.DokumentName;

          this.SaveFile(this.gridControl.Name);
          return MessageBoxResult.Yes;
        }
        catch (IOException exc)
        {
          this.Resolve<IDialogService>().ShowMessageBox(exc.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Hand);
          return MessageBoxResult.Cancel;
        }
      }

      return MessageBoxResult.Cancel;
    }

    /// <summary>
    /// Used by both file paths; IOException propagates to the callers, which catch it.
    /// </summary>
    private void SaveFile(string name)
    {
      this.layout.LastWriteAccess = DateTime.Now;
      this.layout.GridLayout = this.gridControl.SaveToGridLayout();

      this.fileStorage.SetContent(name, this.layout);
    }

    public ICommand CommandExportExcel
    {
      get
      {
        return this.Store.GetCommand(() => this.CommandExportExcel, () =>
        {
          // The file name and content type are only initial values for the dialog; the bytes come
          // from the grid's Export.
          var dialogModel = new SaveFileDialogModel(this)
          {
            ContentType = "application/msexcel",
            FileName = "Liste.xls"
          };

          var result = this.Resolve<IDialogService>().ShowDialog(dialogModel);
          if (result == true)
          {
            dialogModel.Content.WriteAllBytes(this.gridControl.Export());
          }
        });
      }
    }

    /// <summary>
    /// A check-only request is always answered with Cancel, without looking at IsDirty. On a real
    /// navigation with changes: Yes saves and cancels the navigation if the save returned Cancel,
    /// No leaves the changes unsaved and lets it proceed, and Cancel stops it.
    /// </summary>
    private void ProcessClosing(BookmarkCancelEventArgs e)
    {
      if (e.CheckOnly)
      {
        e.Cancel = true;
      }
      else
      {
        if (this.IsDirty())
        {
          var result = this.Resolve<IDialogService>().ShowMessageBox("Möchten Sie das geänderte Layout speichern?", "Frage", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
          if (result == MessageBoxResult.Yes)
          {
            var saveResult = this.SaveOrSaveAs();
            if (saveResult == MessageBoxResult.Cancel)
            {
              e.Cancel = true;
            }
          }
          else if (result == MessageBoxResult.Cancel)
          {
            e.Cancel = true;
          }
        }
      }
    }

    private bool IsDirty()
    {
      // A system layout is compared with file storage and any other layout with the database. If
      // no stored copy exists under the grid name, for example a name never saved, the layout
      // counts as dirty.
      var storage = this.layoutId.IsSystem ? this.fileStorage : this.dbStorage;
      if (!storage.Exists(this.gridControl.Name))
      {
        return true;
      }

      var layout = storage.GetContent(this.gridControl.Name);
      return
        this.layout.ListenTitel != layout.ListenTitel ||
        this.layout.Margins != layout.Margins ||
        this.layout.Landscape != layout.Landscape ||
        this.layout.PaperSizeName != layout.PaperSizeName ||
        this.gridControl.IsDirty(layout.GridLayout);
    }

    /// <summary>
    /// Turns newlines, carriage returns and tabs into spaces, then removes every space;
    /// "&lt;a&gt;\n  &lt;b/&gt;" becomes "&lt;a&gt;&lt;b/&gt;".
    /// </summary>
    private string CleanXml(string xml)
    {
      var result = xml
        .Replace('\n', ' ')
        .Replace('\r', ' ')
        .Replace('\t', ' ')
        .Replace(" ", "");

      return result;
    }

    /// <summary>
    /// Adds no paths to the collection.
    /// </summary>
    public void EnumRemoteFetchPaths(RemoteFetchPathCollection remoteFetchPaths)
    {
    }
  }
}
