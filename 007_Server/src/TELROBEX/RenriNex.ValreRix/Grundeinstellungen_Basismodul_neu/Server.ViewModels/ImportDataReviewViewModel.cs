/*
 * Review step of the student import. It collects validation errors per DataRow in rowErrors and
 * exposes row and error counts for display. RefreshErrors runs once on construction and again on
 * each next-page click, and AddError files each error under its row. Moving on is allowed only
 * when no row has errors or the user set IsIgnoreErrors. Error entries keep a reference to their
 * row, so cell corrections go straight into the loaded table.
 */
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace RenriNex.ValreRix.Basismodul
{
    public partial class ImportDataReviewViewModel : ViewViewModel
    {
        private readonly ImportSchülerContext importContext;
        /// <summary>
        /// Subtracted from the table's row count in CountRows. For example, 120 rows with 5 not
        /// read in gives CountRows 115.
        /// </summary>
        private int nichtEingelesenCount;
        private int overwriteCount;

        public ImportDataReviewViewModel(
            ViewModel owner
            )
            : base(
                  owner
                  )
        {
            this.CommandBrowseBack = new RelayCommand(
                p =>
                {
                    NavigationContextHelper.BrowseTo<ImportColumnMappingViewModel>(
                        this.Resolve<INavigationService>()
                        );
                });

            this.CommandNextPage = new RelayCommand(
                p =>
                {
                    // Errors are recomputed first, so corrections made through SourceValue since
                    // the last refresh are taken into account.
                    this.RefreshErrors();

                    // IsIgnoreErrors lets the user proceed despite listed errors. Without it, any
                    // remaining error row blocks the step.
                    if (this.RowErrors.Count() == 0 || this.IsIgnoreErrors)
                    {
                        this.Resolve<IGraphEdges>().BrowseNextPage();
                    }
                    else
                    {
                        this.Resolve<IDialogService>().ShowMessageBox(
                            "Es sind Fehler vorhanden. Bitte korrigieren Sie diese oder setzen Sie das Häkchen zum Ignorieren. Tipp: Sie können diese Fehlerliste ausdrucken.",
                            "Hinweis",
                            MessageBoxButton.OK,
                            MessageBoxImage.Asterisk
                        );
                    }
                });

            // Resolved after the commands are built. If no table is loaded, the page redirects and
            // skips RefreshErrors, leaving rowErrors empty.
            this.importContext = this.Resolve<ImportSchülerContext>();

            if (this.importContext.Table == null)
            {
                NavigationContextHelper.BrowseTo<ImportFileChooserViewModel>(this.Resolve<INavigationService>());
                // early return
                return;
            }

            this.RefreshErrors();
        }

        #region "Commands"

        [Remote(Fetch = true)]
        public ICommand CommandNextPage
        {
            get;
        }

        [Remote(Fetch = true)]
        public ICommand CommandBrowseBack
        {
            get;
        }

        #endregion



        #region "Properties"

        [Remote(Fetch = true)]
        public int CountRows
        {
            get
            {
                return this.importContext.Table.Rows.Count - nichtEingelesenCount;
            }
        }

        [Remote(Fetch = true)]
        public int CountNichtEingelesenRows
        {
            get
            {
                return nichtEingelesenCount;
            }
        }

        [Remote(Fetch = true)]
        public int CountOverwriteRows
        {
            get
            {
                return overwriteCount;
            }
        }

        [Remote(Fetch = true)]
        public int CountErrorRows
        {
            get
            {
                return this.RowErrors.Count();
            }
        }

        [Remote(Fetch = true)]
        public int CountErrors
        {
            get
            {
                // Adds up the entries over all rows. For example, two rows with 3 and 1 errors
                // give CountErrorRows 2 and CountErrors 4.
                return this.RowErrors.Sum(r => r.DataErrors.Count);
            }
        }

        [Remote(Fetch = true)]
        public bool IsIgnoreErrors
        {
            get; set;
        }

        [Remote(Fetch = true)]
        public IEnumerable<RowErrorViewModel> RowErrors
        {
            get
            {
                return this.rowErrors.Values;
            }
        }

        /// <summary>
        /// Keyed by the DataRow instance, so all errors of one row are grouped under a single
        /// RowErrorViewModel.
        /// </summary>
        private Dictionary<DataRow, RowErrorViewModel> rowErrors = new Dictionary<DataRow, RowErrorViewModel>();

        #endregion


        #region "Methods"

        private void AddError(
            ImportSchülerContext importContext,
            DataRow row,
            string sourceColumn,
            string targetColumn,
            string error
            )
        {
            // The first error for a row creates its entry. That entry reads name, first name and
            // birth date through the mapped source columns, which relies on the mapping step
            // having required those three targets.
            if (!this.rowErrors.ContainsKey(row))
            {
                this.rowErrors.Add(
                    row,
                    new RowErrorViewModel
                    {
                        Name = row[importContext.ColumnMappingInstance.GetSource("Schüler.Name")].ToString(),
                        Vorname = row[importContext.ColumnMappingInstance.GetSource("Schüler.Vorname")].ToString(),
                        Geburtsdatum = row[importContext.ColumnMappingInstance.GetSource("Schüler.Geburtsdatum")].ToString()
                    }
                    );
            }

            // Every call appends one entry, and repeated calls with the same column add duplicates
            // rather than merging.
            this.rowErrors[row].DataErrors.Add(
                new DataErrorViewModel(importContext, row, sourceColumn)
                {
                    TargetColumn = targetColumn,
                    Error = error
                });
        }

        #endregion
    }
}
