/*
 * Serves image bytes to the DevExpress document by URI and provides WPF helpers to decode and
 * re-render images. GetStream looks up a dictionary supplied by the caller, and CreateBitmapImage
 * decodes bytes into a frozen bitmap that ConvertImage renders to PNG at print resolution.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DevExpress.Office.Services;

namespace RenriNex.ValreRix.Basismodul
{
    public class DxUriStreamProvider : IUriStreamProvider
    {
        private const double PrintDpi = 300.0;

        /// <summary>
        /// The constructor replaces this initial dictionary with the caller's own instance, so
        /// later changes by the caller are visible to GetStream.
        /// </summary>
        private readonly Dictionary<string, byte[]> dictImagesBytes = new Dictionary<string, byte[]>();

        public DxUriStreamProvider(Dictionary<string, byte[]> dictImagesBytes)
        {
            this.dictImagesBytes = dictImagesBytes;
        }

        private byte[] ConvertImage(byte[] bytes)
        {
            var image = CreateBitmapImage(bytes);

            var visImage = new Image { Source = image };
            visImage.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            visImage.Arrange(new Rect(new Point(), new Point(image.Width, image.Height)));
            visImage.UpdateLayout();

            // The image is sized in device-independent units at 96 per inch, so a width of 200
            // gives 200 / 96 * 300 = 625 pixels at 300 dpi.
            RenderTargetBitmap renderBitmap = new RenderTargetBitmap((int)(image.Width / 96 * PrintDpi), (int)(image.Height / 96 * PrintDpi), PrintDpi, PrintDpi, PixelFormats.Pbgra32);
            renderBitmap.Render(visImage);
            PngBitmapEncoder pngImage = new PngBitmapEncoder();
            pngImage.Frames.Add(BitmapFrame.Create(renderBitmap));
            using (var str = new MemoryStream())
            {
                pngImage.Save(str);
                return str.ToArray();
            }
        }

        public Stream GetStream(string uri)
        {
            // The URI must equal a key exactly, using the dictionary's comparer. An unknown URI
            // yields null, and each hit returns a new stream over the stored bytes.
            if (dictImagesBytes.ContainsKey(uri))
            {
                return new MemoryStream(dictImagesBytes[uri]);
            }
            return null;
        }


        public static BitmapImage CreateBitmapImage(byte[] bytes)
        {
            using (var bitmapStream = new MemoryStream(bytes))
            {
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.StreamSource = bitmapStream;
                // OnLoad decodes the whole stream during EndInit, so disposing the MemoryStream
                // afterwards is fine; freezing lets the bitmap be used from other threads.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.EndInit();
                if (bitmap.CanFreeze)
                    bitmap.Freeze();

                return bitmap;
            }
        }
    }
}
