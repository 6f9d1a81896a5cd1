/*
 * Rescales the images inside text box shapes so each image fits its shape, in the body and in all
 * headers and footers.
 */
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Utils;
using System;
using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
    public static class DxImageHelper
    {
        public static void UpdateImages(this Document document)
        {
            document.ExecHeadersAndFooters(UpdateShapes);
        }

        private static void UpdateShapes(SubDocument document)
        {
            foreach (var mainTextboxItem in document.Shapes.Get(document.Range))
            {
                if (mainTextboxItem.TextBox != null)
                {
                    foreach (var item in mainTextboxItem.TextBox.Document.Images.Get(mainTextboxItem.TextBox.Document.Range))
                    {
                        // Each axis gives the factor that would make the image as large as the
                        // shape on that axis. The smaller factor is used on both axes so the
                        // aspect ratio holds. Example: a 200 by 100 shape and a 400 by 100 image
                        // at scale 1 give 0.5 and 1, so both scales become 0.5.
                        var scalex = mainTextboxItem.Size.Width / item.Size.Width * item.ScaleX;
                        var scaley = mainTextboxItem.Size.Height / item.Size.Height * item.ScaleY;
                        var scaleMin = Math.Min(scalex, scaley);
                        item.ScaleX = scaleMin;
                        item.ScaleY = scaleMin;
                    }
                }
            }
        }
    }
}
