/*
 * Rescales the images inside text-box shapes so that each fits its shape. It does this in every
 * header, footer and the body through ExecHeadersAndFooters, and images outside text boxes are
 * left as they are.
 */
using System;
using System.Linq;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;

namespace RenriNex.ValreRix.Basismodul {
    public static class DxImageHelper {
        public static void UpdateImages(this Document document) {
            document.ExecHeadersAndFooters(UpdateShapes);
        }

        private static void UpdateShapes(SubDocument document) {
            DocumentRange documentRange = document.Range;
            var readOnlyShapeCollection = document.Shapes.Get(documentRange);
            foreach (var shape in readOnlyShapeCollection) {
                if (shape.TextBox != null) {
                    var documentImages = shape.TextBox.Document.Images.Get(shape.TextBox.Document.Range);
                    foreach (DocumentImage shapeImage in documentImages) {
                        // Both axes get the smaller ratio, so the aspect ratio stays the same and
                        // the image fits the tighter side, e.g. shape 200x100, image size 100x100,
                        // scales 1 give 2 and 1, so both scales become 1.
                        float num1 = shape.Size.Width / shapeImage.Size.Width * shapeImage.ScaleX;
                        float num2 = shape.Size.Height / shapeImage.Size.Height * shapeImage.ScaleY;
                        float num3 = Math.Min(num1, num2);
                        shapeImage.ScaleX = num3;
                        shapeImage.ScaleY = num3;
                    }
                }
            }
        }
    }
}
