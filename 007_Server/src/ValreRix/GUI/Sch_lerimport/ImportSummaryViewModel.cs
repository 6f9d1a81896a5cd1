/*
 * Shows the imported student rows in a grid as a summary before they are saved. The constructor
 * creates a persistence context and checks that an import table is loaded. It then rebuilds the
 * grid layout: it keeps only the "Nr" column, adds name, first name and birth date columns, and
 * adds one column per column mapping in source-column order, with each target id rewritten to a
 * grid column name. The grid data loads after construction through the delayed GridControlUpdate
 * call, and the next command saves the context and moves on.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Input;
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
    [GridWorkflow("Allgemeine Schülerliste", "Schüler")]
    public partial class ImportSummaryViewModel : ContentViewModel
    {
        private readonly GridControlModel gridControl;
        private readonly ImportSchülerContext importContext;

        public ImportSummaryViewModel(ViewModel owner)
            : base(owner)
        {
            CommandBrowseBack = new RelayCommand(p => { Resolve<INavigationService>().BrowseBack(); });
            
            // Created before the table guard, so CommandNextPage always has a context to save.
            dataContext = Resolve<ItemPersistenceService<BasisItemContext>>().CreateContext(this);
            CommandNextPage = new RelayCommand(p =>
            {
                // If Save throws, the navigation below does not run.
                dataContext.Save(IsolationLevel.ReadCommitted);

                Resolve<IGraphEdges>().BrowseNextPage();
            });

            importContext = Resolve<ImportSchülerContext>();
            if (importContext.Table == null)
            {
                NavigationContextHelper.BrowseTo<ImportFileChooserViewModel>(Resolve<INavigationService>());
                return;
            }

            gridControl = Resolve<GridControlModel>();
            
            gridControl.NavigationStyle = GridControlNavigationStyle.All;

            // Columns und Layout anpassen
            gridControl.Layout.Columns.RemoveAll(c => c.ColumnName != "Nr");
            // The fixed student columns are 30 wide; columns added through AddColumn are 50 wide.
            gridControl.Layout.Columns.Add(new GridColumnLayout { ActualWidthM = 30, ColumnName = "Schüler_Name" });
            gridControl.Layout.Columns.Add(new GridColumnLayout { ActualWidthM = 30, ColumnName = "Schüler_Vorname" });
            gridControl.Layout.Columns.Add(new GridColumnLayout { ActualWidthM = 30, ColumnName = "Schüler_Geburtsdatum" });

            // IndexOf orders the mappings by the position of their source column; a source that is
            // not in the list gets -1 and sorts first.
            var sourceColumns = importContext.SourceColumns.ToList();
            foreach (var mi in importContext.ColumnMappingInstance.MappingItems.OrderBy(mi => sourceColumns.IndexOf(mi.Source)))
            {
                // Example: target id "Schüler.Adresse.Ort" becomes "Schüler_Adresse_Ort" and then
                // "Schüler_AdresseSchüler_Ort".
                var mappedColName = mi.Target.Id.Replace(".", "_");
                if (mappedColName.StartsWith("Schüler_Adresse_"))
                {
                    mappedColName = mappedColName.Replace("Schüler_Adresse_", "Schüler_AdresseSchüler_");
                }

                // Mapping-Elemente, die eine (Hausnummer oder Hausnr+Zusatz) enthalten -> Benutze Strasse
                if (mappedColName.Contains("StrasseOhneHausnummer"))
                {
                    // This branch must come before the Hausnummer test, because
                    // "StrasseOhneHausnummer" also contains "Hausnummer"; both cases end up in the
                    // same Strasse column.
                    AddColumn(mappedColName.Replace("StrasseOhneHausnummer", "Strasse"));
                }
                else if (mappedColName.Contains("Hausnummer"))
                {
                    AddColumn(mappedColName.Replace("Hausnummer", "Strasse"));
                }
                else if (mappedColName.Contains("OrtOrtsteil"))
                {
                    // A single combined mapping adds two columns, one for Ort and one for
                    // Ortsteil.
                    AddColumn(mappedColName.Replace("OrtOrtsteil", "Ort"));
                    AddColumn(mappedColName.Replace("OrtOrtsteil", "Ortsteil"));
                }
                else if (mappedColName.StartsWith("Klasse_"))
                {
                    // Every target starting with "Klasse_" collapses into one shared "Klasse"
                    // column.
                    AddColumn("Klasse");
                }
                else
                {
                    AddColumn(mappedColName);
                }
            }

            Content = gridControl;
            // The loading panel is shown before the delayed update fills the grid.
            gridControl.ShowLoadingPanel = true;
            Delay(GridControlUpdate);
        }

        /// <summary>
        /// Because of this check, a Hausnummer mapping and a StrasseOhneHausnummer mapping
        /// rewritten to the same Strasse name produce a single column.
        /// </summary>
        private void AddColumn(string columnName)
        {
            // Spalte wird nur hinzugefügt, wenn es sie noch nicht gibt
            // Beispiel: Wenn Einschulungsdatum und Einschulungsdatum_Tag mapped werden gibt es doppelte Spalten
            if (gridControl.Layout.Columns.All(c => c.ColumnName != columnName))
            {
                gridControl.Layout.Columns.Add(new GridColumnLayout { ActualWidthM = 50, ColumnName = columnName });
            }
        }
        
        [Remote(Fetch = true)]
        public ICommand CommandNextPage { get; }
        
        [Remote(Fetch=true)]
        public ICommand CommandBrowseBack { get; }
        
    }
}
