/*
 * Declares an abstract service that exports a grid model to bytes or to a PDF with header and
 * footer. It is reached through a static, settable Instance that stays null until something
 * assigns it.
 */
using RenriNex.Common.Attachments;
using RenriNex.ValreRix.Reporting;
using System.Drawing.Printing;

namespace RenriNex.ValreRix.Basismodul
{
    public abstract class GridAbstractionLayer
    {
        public static GridAbstractionLayer Instance { get; set; }

        public abstract byte[] Export(GridControlModel model, bool landscape, Margins margins, string paperSizeName);
        public abstract byte[] CreatePdf(GridControlModel model, string name, StyledText header, StyledText footer, bool landscape, Margins margins, string paperSizeName);
    }
}
