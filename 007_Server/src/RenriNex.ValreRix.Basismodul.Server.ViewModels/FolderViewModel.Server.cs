/*
 * Wraps a Folder for remoting and exposes its files as a child view-model collection, sorted by
 * name, that is built once and then cached in the view property store.
 */
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
    [ModelType(typeof(Folder))]
    public class FolderViewModel : ModelViewModel
    {
        private readonly Folder folder;

        public FolderViewModel(ViewModel owner, Folder folder)
            : base(owner, folder)
        {
            this.folder = folder;
        }

        [Remote(Fetch = true)]
        public ViewModelCollection Files
        {
            get
            {
                return ((ViewPropertyStoreFront)Store).GetConst(() => Files, () =>
                {
                    // The collection wraps folder.Files through an OrderBy projection, so the
                    // client sees files ordered by Name.
                    return new ViewModelCollection<IFile>(this, folder.Files, files => files.OrderBy(file => file.Name));
                });
            }
        }
    }
}
