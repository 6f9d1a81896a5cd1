/*
 * Implements GridAbstractionLayer with a DevExpress WPF grid. Each call builds a new
 * DXGridControl, sets the model as its DataContext, lets it produce the PDF or export bytes, and
 * disposes it when the using block ends. No grid instance is kept between calls.
 */
using System.Drawing.Printing;
using System.Windows;
using DevExpress.Xpf.Grid;

namespace RenriNex.ValreRix.Basismodul {
    public class DxGridAbstractionLayer : GridAbstractionLayer {
        public override byte[] CreatePdf(GridControlModel model, string name, StyledText header, StyledText footer, bool landscape, Margins margins, string paperSizeName) {
            using (var gridControl = new DXGridControl()) {
                gridControl.DataContext = model;
                return gridControl.CreatePdf(name, header, footer, landscape, margins, paperSizeName);
            }
        }

        public override byte[] Export(GridControlModel model, bool landscape, Margins margins, string paperSizeName) {
            using (var gridControl = new DXGridControl()) {
                gridControl.DataContext = model;
                return gridControl.Export(landscape, margins, paperSizeName);
            }
        }
    }
}
