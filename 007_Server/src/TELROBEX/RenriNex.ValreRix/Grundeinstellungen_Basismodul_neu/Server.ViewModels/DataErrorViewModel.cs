/*
 * Holds the error records shown on the import review page. RowErrorViewModel groups one imported
 * row's name, first name and birth date with its list of DataErrorViewModel entries. Each entry
 * names a source column, a target column and an error text. SourceValue reads and writes the cell
 * directly through the import context, so editing it in the review list changes the loaded DataRow
 * in place. ImportDataReviewViewModel.AddError creates both kinds of object.
 */
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using System.Collections.Generic;
using System.Data;

namespace RenriNex.ValreRix.Basismodul
{
    public partial class ImportDataReviewViewModel
    {
        public class RowErrorViewModel
        {
            [Remote(Fetch = true)]
            public string Name
            {
                get; set;
            }

            [Remote(Fetch = true)]
            public string Vorname
            {
                get; set;
            }

            [Remote(Fetch = true)]
            public string Geburtsdatum
            {
                get; set;
            }

            [Remote(Fetch = true)]
            public ICollection<DataErrorViewModel> DataErrors
            {
                // Getter-only and starts as an empty list, so callers append to it rather than
                // replace it.
                get;
            } = new List<DataErrorViewModel>();
        }

        public class DataErrorViewModel
        {
            public DataErrorViewModel(
                ImportSchülerContext importContext,
                DataRow row,
                string sourceColumn
                )
            {
                this.importContext = importContext;
                this.row = row;

                this.SourceColumn = sourceColumn;
            }

            [Remote(Fetch = true)]
            public bool IsDisabled
            {
                get;
            }

            [Remote(Fetch = true)]
            public string SourceColumn
            {
                get;
            }

            [Remote(Fetch = true)]
            public string TargetColumn
            {
                get; set;
            }

            [Remote(Fetch = true)]
            public string SourceValue
            {
                get
                {
                    // Nothing is cached: every read goes back to the row through the context, so
                    // the value reflects edits made by any holder of the same row.
                    return importContext.GetCellRaw(row, this.SourceColumn);
                }
                set
                {
                    importContext.SetCellRaw(row, this.SourceColumn, value);
                }
            }

            [Remote(Fetch = true)]
            public string Error
            {
                get; set;
            }

            /// <summary>
            /// The context and row are kept only so SourceValue can reach the underlying cell
            /// later.
            /// </summary>
            private readonly ImportSchülerContext importContext;
            private readonly DataRow row;
        }
    }
}
