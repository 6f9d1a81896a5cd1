using System.IO;
using System.Windows.Media.Imaging;

namespace RenriNex.Entities
{
   /// <summary>
   /// An image stored as the bytes of its file (PNG, JPEG, ...) in a blob column.
   /// </summary>
   public class Picture
   {
      private readonly byte[] bytes;

      public Picture(byte[] bytes)
      {
         this.bytes = bytes;
      }

      /// <summary>
      /// The image, stored as PNG.
      /// </summary>
      public Picture(BitmapSource source)
      {
         var encoder = new PngBitmapEncoder();
         encoder.Frames.Add(BitmapFrame.Create(source));
         using (var stream = new MemoryStream())
         {
            encoder.Save(stream);
            this.bytes = stream.ToArray();
         }
      }

      public byte[] Bytes
      {
         get { return this.bytes; }
      }

      /// <summary>
      /// The image decoded (frozen, usable on any thread).
      /// </summary>
      public BitmapSource GetAsBitmapSource()
      {
         var image = new BitmapImage();
         image.BeginInit();
         image.CacheOption = BitmapCacheOption.OnLoad;
         image.StreamSource = new MemoryStream(this.bytes);
         image.EndInit();
         image.Freeze();
         return image;
      }
   }
}
