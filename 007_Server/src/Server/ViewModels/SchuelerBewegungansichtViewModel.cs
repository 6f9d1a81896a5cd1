/*
 * Shows a single pupil movement and the pupil behind it, under the read and change permissions
 * named in the attributes, and loads it through a dedicated fetcher. The view model passes its
 * mode on to the nested pupil view. It offers two commands that open the pupil sheet and the
 * vaccination view for the same movement. The fetcher loads the movement by Id in one query,
 * together with its class and the pupil's address, photo and note. The fetch hint names the
 * Schüler property for remote fetching.
 */
using System.ComponentModel;
using System.Windows.Input;
using System.Linq;
using RenriNex.Entities;
using RenriNex.ViewModels;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
    [ValreRix.Platform.Workflow(typeof(AclWorkflow<>), typeof(ItemContextWorkflow<>), typeof(ValreRix.Platform.PageWorkflow<>), typeof(SaveWorkflow<>), typeof(SaveFooterWorkflow<>), typeof(ItemansichtWorkflow<>))]
    [AclWorkflow("SchuelerLesen", Aendern = "SchuelerAendern")]
    [Itemansicht(Fetcher = typeof(SchülerBewegungansichtFetcher))]
    [DisplayName("Schüler")]
    public class SchülerBewegungansichtViewModel : SchülerBewegungViewModel, RenriNex.Remoting.Server.IRemoteFetchHint
    {
        private readonly SchülerBewegung bewegung;
        private readonly ViewModelMode mode;

        public SchülerBewegungansichtViewModel(ViewModel owner, SchülerBewegung bewegung, ViewModelMode mode) : base(owner, bewegung)
        {
            this.bewegung = bewegung;
            this.mode = mode;
            // Both commands capture the movement passed in, so they navigate with a reference to
            // this movement rather than to the pupil.
            this.CommandSchuelerbogen = new RelayCommand(p => NavigationContextHelper.BrowseTo<Schülerbogenansicht>(this.Resolve<RenriNex.ValreRix.Platform.INavigationService>(), new ItemReferenceArgs(bewegung)));
            this.CommandImpfschutzansicht = new RelayCommand(p => NavigationContextHelper.BrowseTo<Impfschutzansicht>(this.Resolve<RenriNex.ValreRix.Platform.INavigationService>(), new ItemReferenceArgs(bewegung)));
        }

        /// <summary>
        /// Adds the Schüler property as a path to be fetched remotely along with this model.
        /// </summary>
        public void EnumRemoteFetchPaths(RemoteFetchPathCollection remoteFetchPaths)
        {
            remoteFetchPaths.Add("Schüler");
        }

        public SchüleransichtViewModel Schüler
        {
            get
            {
                // The mode given to this view is handed down, so in Neu mode the nested pupil view
                // is in Neu mode as well.
                return this.Store.GetConst(() => this.Schüler, () => new SchüleransichtViewModel(this, bewegung.Schüler, mode));
            }
        }

        [Remote(Fetch = true)]
        public ICommand CommandSchuelerbogen
        {
            get;
            private set;
        }

        [Remote(Fetch = true)]
        public ICommand CommandImpfschutzansicht
        {
            get;
            private set;
        }
    }

    public class SchülerBewegungansichtFetcher : IItemFetcher
    {
        public SchülerBewegungansichtFetcher()
        {
        }

        /// <summary>
        /// Returns null when no movement has the requested Id. Each ThenFetch extends only the
        /// Fetch directly before it, which is why Schüler is named three times to load its address,
        /// photo and note.
        /// </summary>
        public ItemBase Fetch(ItemContextTransaction<BasisItemContext> tx, ItemReference reference)
        {
            return tx.Query<SchülerBewegung>()
                .Where(bew => bew.Id == reference.Id)
                .Fetch(bew => bew.Klasse)
                .Fetch(bew => bew.Schüler).ThenFetch(s => s.Adresse)
                .Fetch(bew => bew.Schüler).ThenFetch(s => s.FotoBitmap)
                .Fetch(bew => bew.Schüler).ThenFetch(s => s.PersonNotiz)
                .FirstOrDefault();
        }
    }
}
