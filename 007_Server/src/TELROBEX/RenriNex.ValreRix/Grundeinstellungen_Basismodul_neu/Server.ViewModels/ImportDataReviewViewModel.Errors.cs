using System.Data;
using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
    public partial class ImportDataReviewViewModel
    {
        /// <summary>
        /// Prüft alle Zeilen: Zeilen ohne Name und Vorname werden nicht eingelesen, jede zugeordnete Zelle wird geprüft.
        /// </summary>
        private void RefreshErrors()
        {
            this.rowErrors.Clear();
            this.nichtEingelesenCount = 0;

            foreach (DataRow row in this.importContext.Table.Rows)
            {
                if (this.importContext.IsNichtEingelesen(row))
                {
                    this.nichtEingelesenCount++;
                    continue;
                }

                foreach (var item in this.importContext.ColumnMappingInstance.MappingItems.ToList())
                {
                    var error = this.importContext.GetCellError(row, item.Source, item.Target.Id);
                    if (error != null)
                    {
                        this.AddError(this.importContext, row, item.Source, item.Target.DisplayString, error);
                    }
                }
            }
        }
    }
}
