/*
 * Shared base for the open and save file dialogs. File name, content type and title are plain
 * properties here, not kept in the Store.
 */
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Platform
{
    public class FileDialogModel : DialogModel
    {
        public FileDialogModel(ViewModel owner) : base(owner)
        { }


        public string FileName { get; set; }
        public string ContentType { get; set; }
        public string Title { get; set; }
    }
}
