/*
 * Wraps a DokumentInfo for remoting and exposes what a document row needs: name, last-write date,
 * content info and action links. Each link and label is created once through GetConst and then
 * reused. The execute, print and export links are created with a DokumentLauncher resolved once
 * per link and captured in its action. The delete link asks for confirmation first and is shown
 * only for documents whose storage is not a system storage.
 */
using RenriNex.Bind;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using System.Windows;

namespace RenriNex.ValreRix.Basismodul
{
    public class DokumentInfoViewModel : ModelViewModel
    {
        private readonly DokumentInfo dokumentInfo;

        public DokumentInfoViewModel(ViewModel owner, DokumentInfo dokumentInfo)
            : base(owner, dokumentInfo)
        {
            this.dokumentInfo = dokumentInfo;
        }

        public DokumentInfo DokumentInfo
        {
            get
            {
                return dokumentInfo;
            }
        }

        [Remote(Fetch = true)]
        public Visibility LastWriteAccessVisibility
        {
            get
            {
                return ((ViewPropertyStoreFront)Store).GetConst(() => LastWriteAccessVisibility, () =>
                {
                    // The visibility is computed once from IsLastWriteAccessSupported. Collapsed
                    // hides the date label without reserving layout space.
                    return dokumentInfo.IsLastWriteAccessSupported ? Visibility.Visible : Visibility.Collapsed;
                });
            }
        }

        [Remote(Fetch = true)]
        public NullableDateLabelModel LastWriteAccess
        {
            get
            {
                return ((ViewPropertyStoreFront)Store).GetConst(() => LastWriteAccess, () =>
                {
                    // The label is bound to dokumentInfo.LastWriteAccess and formats it as
                    // day.month.year with 24-hour hours and minutes. It is built to handle a null
                    // value.
                    var viewModel = new NullableDateLabelModel(this, "dd.MM.yyyy HH:mm");
                    viewModel.BindValue().ToSource(dokumentInfo, x => x.LastWriteAccess);
                    return viewModel;
                });
            }
        }

        [Remote(Fetch = true)]
        public string Name
        {
            get
            {
                return dokumentInfo.Name;
            }
        }

        [Remote(Fetch = false)]
        public LinkModel LinkExecute
        {
            get
            {
                return ((ViewPropertyStoreFront)Store).GetConst(() => LinkExecute, () =>
                {
                    var launcher = Resolve<DokumentLauncher>();
                    // The link text comes from the launcher itself, while the action launches this
                    // document.
                    return new LinkModel(this, launcher.Label, () => launcher.Launch(dokumentInfo));
                });
            }
        }

        [Remote(Fetch = true)]
        public LinkModel LinkDelete
        {
            get
            {
                return ((ViewPropertyStoreFront)Store).GetConst(() => LinkDelete, () =>
                {
                    return new LinkModel(this, "Löschen", () =>
                    {
                        // The dialog defaults to No, so only an explicit Yes deletes the document.
                        if (Resolve<IDialogService>().ShowMessageBox(string.Format("Wollen Sie das Layout {0} wirklich löschen?", dokumentInfo.Name), "Layout löschen?", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                        {
                            dokumentInfo.Delete();
                        }
                    })
                    { IsVisible = !dokumentInfo.Storage.IsSystem };
                });
            }
        }

        [Remote(Fetch = false)]
        public LinkModel LinkPrint
        {
            get
            {
                return ((ViewPropertyStoreFront)Store).GetConst(() => LinkPrint, () =>
                {
                    var launcher = Resolve<DokumentLauncher>();
                    return new LinkModel(this, "Drucken", () => launcher.Print(dokumentInfo));
                });
            }
        }

        [Remote(Fetch = false)]
        public LinkModel LinkExport
        {
            get
            {
                return ((ViewPropertyStoreFront)Store).GetConst(() => LinkExport, () =>
                {
                    var launcher = Resolve<DokumentLauncher>();
                    return new LinkModel(this, "Exportieren im ValreRix-Format", () => launcher.Export(dokumentInfo));
                });
            }
        }

        [Remote(Fetch = true)]
        public ViewModel ContentInfo
        {
            get
            {
                return ((ViewPropertyStoreFront)Store).GetViewModel(() => ContentInfo, () =>
                {
                    return dokumentInfo.GetContentInfo();
                });
            }
        }

        public User User
        {
            get
            {
                // The user comes from the session state, not from the document.
                return Resolve<UserSessionState>().User;
            }
        }
    }
}
