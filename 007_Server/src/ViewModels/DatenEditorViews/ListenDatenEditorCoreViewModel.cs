/*
 * Puts the shared grid of a ListeFilter into editing mode while this model lives. The constructor
 * saves ten grid display settings, sets them for cell-by-cell editing, has the filter refresh the
 * rows and publishes the grid as Document. OnDisposing writes the saved values back. The commands
 * go back, save the BasisItemContext, or bulk delete or bulk edit the selected rows. Both bulk
 * commands treat every selected row's Value as a SchülerBewegungValueViewModel.
 */
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using log4net;
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace RenriNex.ValreRix.Basismodul
{
    public class ListenDatenEditorCoreViewModel : ViewViewModel, IDisposable
    {
        private static readonly log4net.ILog log = LogManager.GetLogger(typeof(ListenDatenEditorCoreViewModel));

        private readonly ListeFilter filter;
        private readonly GridControlModel gridControl;
        /// <summary>
        /// These fields capture the grid's settings at construction, so OnDisposing can put them
        /// back after the editor's overrides.
        /// </summary>
        private readonly Boolean allowEditingOrig;
        private readonly Boolean showAutoFilterRowOrig;
        private readonly Boolean showFilterPanelOrig;
        private readonly Boolean showGroupPanelOrig;
        private readonly GridControlNavigationStyle navigationStyleOrig;
        private readonly Boolean showTotalSummaryOrig;
        private readonly Boolean showVerticalLinesOrig;
        private readonly Boolean showIndicatorOrig;
        private readonly Boolean showPageMarginOrig;
        private readonly Visibility columnChooserVisibilityOrig;

        public ListenDatenEditorCoreViewModel(ViewModel owner, ListeFilter filter) : base(owner)
        {
            this.filter = filter;
            gridControl = filter.GridControl;
            allowEditingOrig = gridControl.AllowEditing;
            showAutoFilterRowOrig = gridControl.ShowAutoFilterRow;
            showFilterPanelOrig = gridControl.ShowFilterPanel;
            showGroupPanelOrig = gridControl.ShowGroupPanel;
            navigationStyleOrig = gridControl.NavigationStyle;
            showTotalSummaryOrig = gridControl.ShowTotalSummary;
            showVerticalLinesOrig = gridControl.ShowVerticalLines;
            showIndicatorOrig = gridControl.ShowIndicator;
            showPageMarginOrig = gridControl.ShowPageMargin;
            columnChooserVisibilityOrig = gridControl.ColumnChooserVisibility;
            // Editing settings: editing on, cell navigation, row indicator shown, and the filter
            // row, panels, summary, vertical lines, page margin and column chooser hidden.
            gridControl.AllowEditing = true;
            gridControl.ShowAutoFilterRow = false;
            gridControl.ShowFilterPanel = false;
            gridControl.ShowGroupPanel = false;
            gridControl.NavigationStyle = GridControlNavigationStyle.Cell;
            gridControl.ShowTotalSummary = false;
            gridControl.ShowVerticalLines = false;
            gridControl.ShowIndicator = true;
            gridControl.ShowPageMargin = false;
            gridControl.ColumnChooserVisibility = Visibility.Collapsed;
            // Rows are loaded through the filter only after the grid is set up; the grid is then
            // published as Document.
            filter.UpdateItemsSource();
            this.Document = gridControl;
        }

        /// <summary>
        /// Restores every value the constructor saved. ShowPageMargin goes back as a bool, so an
        /// original Hidden PageMarginVisibility comes back as Collapsed.
        /// </summary>
        protected override void OnDisposing()
        {
            gridControl.AllowEditing = allowEditingOrig;
            gridControl.ShowAutoFilterRow = showAutoFilterRowOrig;
            gridControl.ShowFilterPanel = showFilterPanelOrig;
            gridControl.ShowGroupPanel = showGroupPanelOrig;
            gridControl.NavigationStyle = navigationStyleOrig;
            gridControl.ShowTotalSummary = showTotalSummaryOrig;
            gridControl.ShowVerticalLines = showVerticalLinesOrig;
            gridControl.ShowIndicator = showIndicatorOrig;
            gridControl.ShowPageMargin = showPageMarginOrig;
            gridControl.ColumnChooserVisibility = columnChooserVisibilityOrig;
        }

        /// <summary>
        /// The constructor sets this to the same grid object held in gridControl.
        /// </summary>
        public GridControlModel Document { get; set; }

        public ICommand CommandBrowseBack
        {
            get
            {
                return Store.GetCommand(() => CommandBrowseBack,
                                        () => Resolve<INavigationService>().BrowseBack());
            }
        }

        public ICommand CommandSave
        {
            get
            {
                // Saves all pending changes of the resolved context at ReadCommitted isolation.
                return Store.GetCommand(() => CommandSave,
                                        () => Resolve<BasisItemContext>().Save(IsolationLevel.ReadCommitted));
            }
        }

        public ICommand CommandBulkDelete
        {
            get
            {
                return Store.GetCommand(() => CommandBulkDelete,
                    () =>
                    {
                        // An empty selection only shows a hint, and nothing is deleted.
                        if (gridControl.SelectedItems.Count() > 0)
                        {
                            BasisItemContext context = Resolve<BasisItemContext>();
                            // If there are unsaved changes, the user is asked to save them first.
                            // Answering No leaves the context dirty, so the check below skips the
                            // deletion without further notice.
                            if (context.IsDirty && Resolve<IDialogService>().ShowMessageBox("Möchten Sie die gemachten Änderungen speichern und die markierten Datensätze löschen?",
                                    "Frage", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                            {
                                context.Save(IsolationLevel.ReadCommitted);
                            }
                            if (!context.IsDirty)
                            {
                                // A second confirmation is shown; only a dialog result of true
                                // continues. False or null cancels the deletion.
                                BestätigungDialogModel dlgModel = new BestätigungDialogModel(this,
                                    "Die markierten Schüler endgültig aus der Datenbank löschen?\n\n" +
                                    "Diese Schüler werden auch aus den Klassen entfernt.\n" +
                                    "Der Vorgang ist nicht wieder rückgängig zu machen!"
                                );
                                if (Resolve<IDialogService>().ShowDialog(dlgModel) == true)
                                {
                                    // Each selected row's Value is cast to
                                    // SchülerBewegungValueViewModel, and its Bewegung's Schüler is
                                    // logged and deleted. A row with any other value type throws
                                    // InvalidCastException.
                                    foreach (Schüler schüler in gridControl.SelectedItems.Select(i => (SchülerBewegungValueViewModel)i.Value).Select(v => v.Bewegung.Schüler))
                                    {
                                        log.Info("Massenlöschung - Schüler gelöscht: " + schüler.Vollname);
                                        schüler.Delete();
                                    }
                                    // The deletions are committed in one save, then the filter is
                                    // made to rebuild its item source.
                                    context.Save(IsolationLevel.ReadCommitted);
                                    filter.ForceUpdateItemsSource();
                                }
                            }
                        }
                        else
                        {
                            Resolve<IDialogService>().ShowMessageBox("Sie müssen zuerst Datensätze zum Löschen markieren!",
                                            "Hinweis", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    });
            }
        }

        public ICommand CommandBulkEdit
        {
            get
            {
                return Store.GetCommand(() => CommandBulkEdit,
                    () =>
                    {
                        if (gridControl.SelectedItems.Count() > 0)
                        {
                            BasisItemContext context = Resolve<BasisItemContext>();
                            // The dialog gets the grid's definition, the context and the Bewegung
                            // of each selected row, all cast like in bulk delete. Its result is
                            // not used here.
                            BulkEditDialogModel dlgModel = new BulkEditDialogModel(this, gridControl.Definition, context, 
                                gridControl.SelectedItems.Select(i => (SchülerBewegungValueViewModel)i.Value).Select(v => v.Bewegung).ToList());
                            Resolve<IDialogService>().ShowDialog(dlgModel);
                        }
                        else
                        {
                            Resolve<IDialogService>().ShowMessageBox("Sie müssen zuerst Datensätze für die gemeinsame Änderung markieren!",
                                            "Hinweis", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    });
            }
        }
    }
}
