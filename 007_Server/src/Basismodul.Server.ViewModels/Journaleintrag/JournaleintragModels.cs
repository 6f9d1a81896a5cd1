/*
 * View models for attachment groups, single attachments and text notes, plus a link that deletes a
 * Journaleintrag. Each delete path calls Delete only after a Yes answer, and the prompt tells the
 * user that removal happens on the next save. Both open commands show a ".pdf" file in a
 * PdfViewerViewModel dialog and hand any other type to a download named Titel plus FileType.
 * Commands are built through Store.GetCommand, and the attachment and note deletions are logged.
 */
namespace RenriNex.ValreRix.Basismodul
{
    using RenriNex.Bind;
    using System.Windows.Input;
    using RenriNex.Entities;
    using RenriNex.ValreRix.Platform;
    using RenriNex.ViewModels;
    using log4net;

    [ModelType(typeof(AnhangGruppe))]
    public class AnhangGruppeViewModel : ModelViewModel
    {
        private readonly AnhangGruppe gruppe;

        public AnhangGruppeViewModel(ViewModel owner, AnhangGruppe gruppe)
            : base(owner, gruppe)
        {
            this.gruppe = gruppe;
        }

        public Picture FileIcon
        {
            get
            {
                // The icon goes through Store.GetConst and is null when the group has no FileType.
                return Store.GetConst(() => this.FileIcon, () =>
                {
                    if (this.gruppe.FileType != null)
                    {
                        return new Picture(SysImageListHelper.GetIconFromExtension(this.gruppe.FileType));
                    }

                    return null;
                });
            }
        }

        public ICommand CommandDeleteJournaleintrag
        {
            get
            {
                // Store.GetCommand keys the command by this property, so the lambda supplies the
                // command body.
                return this.Store.GetCommand(() => this.CommandDeleteJournaleintrag, () =>
                {
                    if (this.Resolve<IDialogService>().ShowMessageBox(
                        "Wollen Sie diesen Eintrag zum Löschen markieren?\nEr wird beim nächsten Speichern gelöscht.",
                        "Frage",
                        System.Windows.MessageBoxButton.YesNo,
                        System.Windows.MessageBoxImage.Question) ==
                        System.Windows.MessageBoxResult.Yes)
                    {
                        this.gruppe.Delete();
                    }
                });
            }
        }

        public ICommand CommandOpenExternal
        {
            get
            {
                return this.Store.GetCommand(() => this.CommandOpenExternal, () =>
                {
                    // The comparison is exact and case-sensitive, so ".PDF" takes the download
                    // branch.
                    if (this.gruppe.FileType == ".pdf")
                    {
                        this.Resolve<IDialogService>().ShowDialog(
                            new PdfViewerViewModel(
                                this,
                                this.gruppe.FileSource,
                                this.gruppe.FileType,
                                this.gruppe.Titel));
                    }
                    else
                    {
                        // FileType carries the leading dot, so Titel "Zeugnis" with ".docx"
                        // downloads as "Zeugnis.docx".
                        this.Resolve<IDialogService>().StartDownload(
                            this,
                            this.gruppe.FileSource,
                            "application/octet-stream",
                            this.gruppe.Titel + this.gruppe.FileType);
                    }
                });
            }
        }
    }

    [ModelType(typeof(Anhang))]
    public class AnhangViewModel : ModelViewModel
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(AnhangViewModel));
        private readonly Anhang anhang;

        public AnhangViewModel(ViewModel owner, Anhang anhang)
            : base(owner, anhang)
        {
            this.anhang = anhang;

            // FileIcon is computed on every get, so a FileType change on the attachment raises its
            // change notification.
            this.BindAction(() => this.RaisePropertyChanged(() => this.FileIcon))
                .ToSource(this.anhang, x => x.FileType);
        }

        public Picture FileIcon
        {
            get
            {
                // An icon needs both a non-null blob and a FileType; an attachment without content
                // shows no icon.
                if (!this.anhang.Blob.IsNull && this.anhang.FileType != null)
                {
                    return new Picture(SysImageListHelper.GetIconFromExtension(this.anhang.FileType));
                }

                return null;
            }
        }

        public ICommand CommandDeleteJournaleintrag
        {
            get
            {
                return this.Store.GetCommand(() => this.CommandDeleteJournaleintrag, () =>
                {
                    if (this.Resolve<IDialogService>().ShowMessageBox(
                        "Wollen Sie diesen Eintrag zum Löschen markieren?\nEr wird beim nächsten Speichern gelöscht.",
                        "Frage",
                        System.Windows.MessageBoxButton.YesNo,
                        System.Windows.MessageBoxImage.Question) ==
                        System.Windows.MessageBoxResult.Yes)
                    {
                        // Title and creation time are logged before Delete is called.
                        log.Info($"Anhang gelöscht: {this.anhang.Titel} vom {this.anhang.CreationTime}");
                        this.anhang.Delete();
                    }
                });
            }
        }

        public ICommand CommandOpenExternal
        {
            get
            {
                return this.Store.GetCommand(() => this.CommandOpenExternal, () =>
                {
                    if (this.anhang.FileType == ".pdf")
                    {
                        this.Resolve<IDialogService>().ShowDialog(
                            new PdfViewerViewModel(
                                this,
                                this.anhang.FileSource,
                                this.anhang.FileType,
                                this.anhang.Titel));
                    }
                    else
                    {
                        this.Resolve<IDialogService>().StartDownload(
                            this,
                            this.anhang.FileSource,
                            "application/octet-stream",
                            this.anhang.Titel + this.anhang.FileType);
                    }
                });
            }
        }
    }

    public class DeleteJournaleintragLinkModel : LinkModel
    {
        private readonly Journaleintrag eintrag;

        public DeleteJournaleintragLinkModel(ViewModel owner, Journaleintrag eintrag)
            : base(owner)
        {
            this.eintrag = eintrag;
            // The link label is set once and does not depend on the entry.
            this.Label = "Journaleintrag löschen";
        }

        protected override void OnExecute()
        {
            if (this.Resolve<IDialogService>().ShowMessageBox(
                "Wollen Sie diesen Eintrag zum Löschen markieren?\nEr wird beim nächsten Speichern gelöscht.",
                "Frage",
                System.Windows.MessageBoxButton.YesNo,
                System.Windows.MessageBoxImage.Question) ==
                System.Windows.MessageBoxResult.Yes)
            {
                this.eintrag.Delete();
            }
        }
    }

    [ModelType(typeof(Textnotiz))]
    public class TextnotizViewModel : ModelViewModel
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(TextnotizViewModel));
        private readonly Textnotiz textnotiz;

        public TextnotizViewModel(ViewModel owner, Textnotiz textnotiz)
            : base(owner, textnotiz)
        {
            this.textnotiz = textnotiz;
        }

        public ICommand CommandOpen
        {
            get
            {
                return this.Store.GetCommand(() => this.CommandOpen, () =>
                {
                    // The dialog edits a copy of the text; the note is updated only when
                    // ShowDialog returns true, so cancel or null leaves it unchanged.
                    var dialogModel = new TextnotizDialogModel(this);
                    dialogModel.Text = this.textnotiz.Text;
                    if (this.Resolve<IDialogService>().ShowDialog(dialogModel) == true)
                    {
                        this.textnotiz.Text = dialogModel.Text;
                    }
                });
            }
        }

        public ICommand CommandDeleteJournaleintrag
        {
            get
            {
                return this.Store.GetCommand(() => this.CommandDeleteJournaleintrag, () =>
                {
                    if (this.Resolve<IDialogService>().ShowMessageBox(
                        "Wollen Sie diesen Eintrag zum Löschen markieren?\nEr wird beim nächsten Speichern gelöscht.",
                        "Frage",
                        System.Windows.MessageBoxButton.YesNo,
                        System.Windows.MessageBoxImage.Question) ==
                        System.Windows.MessageBoxResult.Yes)
                    {
                        log.Info($"Textnotiz gelöscht: {this.textnotiz.Titel} vom {this.textnotiz.CreationTime}");
                        this.textnotiz.Delete();
                    }
                });
            }
        }
    }
}
