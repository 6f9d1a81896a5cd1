/*
 * Holds one picture as a persisted entity with change notification: the Blob property keeps a
 * Picture in the Blob column, hidden from display.
 */
using System;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Generischer Datensatz für die Speicherung von Bitmaps (Fotos)
    /// </summary>
    [TableName("Bitmap")]
    public class Bitmap : BasisItem
    {
        /// <summary>
        /// Bild
        /// </summary>
        Picture blob;
        [PictureMember(ColumnName="Blob", IsVisible=false)]
        public virtual Picture Blob
        {
            get
            {
                return blob;
            }
            set
            {
                Set(() => Blob, ref blob, value);
            }
        }
        public virtual event EventHandler BlobChanged
        {
            // Handlers go into Events under the same property expression that the setter passes to
            // Set, which ties this event to Blob.
            add { Events.AddHandler(() => Blob, value); }
            remove { Events.RemoveHandler(() => Blob, value); }
        }
    }
}
