/*
 * Holds a PDF attachment entry with a creation time, a title and a PDF file icon, fetched on first
 * read and cached. The PropertyChanged add and remove accessors discard every handler, so no
 * change notification is ever delivered.
 */
using System;
using System.Windows.Media;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
    public class PdfAnhangTemplate: System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add { }
            remove { }
        }

        [Remote(Fetch=true)]
        public DateTime CreationTime { get; set; }

        [Remote(Fetch=true)]
        public string Titel { get; set; }
        
        private ImageSource fileIcon;
        [Remote]
        public ImageSource FileIcon
        {
            get
            {
                if (fileIcon == null)
                {
                    fileIcon = SysImageListHelper.GetIconFromExtension(".pdf");
                }
                return fileIcon;
            }
        }
    }
}
