/*
 * Shows a PDF print preview. The outer content view model wires back navigation and the graph's
 * next-page step into a core view model. The core renders the PDF once at construction from the
 * resolved IPrintViewSource and exposes it as binary data. It offers commands to go back, go on,
 * save the PDF, or send it to the desktop PDF printer module.
 */
using System;
using RenriNex.ViewModels;
using RenriNex.ValreRix.Platform;
using RenriNex.ValreRix.Basismodul.Localization;
using RenriNex.Remoting.Server;
using RenriNex.Ambassador.Platform;
using System.Windows.Input;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using Newtonsoft.Json;

namespace RenriNex.ValreRix.Basismodul
{
    public class PrintPreviewViewModel : ContentViewModel<PrintPreviewCoreViewModel>
    {
        public PrintPreviewViewModel(ViewModel owner) : base(owner)
        {
            // The two delegates resolve their services only when invoked, not when the preview is
            // built.
            Content = new PrintPreviewCoreViewModel(this, () =>
            {
                Resolve<INavigationService>().BrowseBack();
            },
            () =>
            {
                Resolve<IGraphEdges>().BrowseNextPage();
            });

        }
    }

    public class PrintPreviewCoreViewModel : ViewViewModel
    {
        private readonly Action actionBrowseBack;
        private readonly Action actionNextPage;
        private readonly byte[] pdf;
        private readonly SynchronizationContext synchronizationContext;

        /// <summary>
        /// The same id goes into the print arguments and into the Send call, and stays fixed for
        /// this preview's lifetime.
        /// </summary>
        private readonly Guid instanceId = Guid.NewGuid();


        public PrintPreviewCoreViewModel(ViewModel owner, Action actionBrowseBack, Action actionNextPage) : base(owner)
        {
            this.actionBrowseBack = actionBrowseBack;
            this.actionNextPage = actionNextPage;

            synchronizationContext = SynchronizationContext.Current;

            // The PDF bytes are created once and reused for preview, printing and saving, so
            // saving writes exactly what was previewed.
            pdf = Resolve<IPrintViewSource>().CreatePdf();

            PdfUrl = new BinaryData(this, pdf, "application/pdf");

            var dialog = Resolve<IDesktopService>();
            var state = Resolve<BrowserSessionState>();

            CommandPrint = new RelayCommand(_ =>
            {
                // Each print registers the PDF with the download service again and builds a
                // relative URL of the form /download?query=<id> from the returned id.
                var id = DownloadService.Instance.Register(PdfUrl);
                var args = new PdfPrinterArgs
                {
                    PdfUrl = $"/download?query={id}",
                    Token = AppToken.Guid,
                    InstanceId = instanceId
                };

                var interconnect = new DesktopMessage(
                    DesktopModuleDescription.PdfPrinter,
                    JsonConvert.SerializeObject(args)
                );

                // Only an explicit true result from Send moves on to the next page; false or null
                // stays on the preview.
                if ((bool?)new DesktopDialogModel(this).Send(interconnect, instanceId) == true)
                {
                    actionNextPage.Invoke();
                }
            });
        }

        [Remote(Fetch=true)]
        public BinaryData PdfUrl
        {
            get { return Store.Get(() => PdfUrl); }
            set { Store.Set(() => PdfUrl, value); }
        }

        /// <summary>
        /// Getter-only with no initializer, so its value is 0.
        /// </summary>
        [Remote(Fetch = true)]
        public int Rotate { get; }

        public ICommand CommandBrowseBack
        {
            get { return Store.GetCommand(() => CommandBrowseBack, () => actionBrowseBack.Invoke()); }
        }
        public ICommand CommandNextPage
        {
            get { return Store.GetCommand(() => CommandNextPage, () => actionNextPage.Invoke()); }
        }
        public ICommand CommandPrint { get; }
        public ICommand CommandPDF
        {
            get
            {
                return Store.GetCommand(() => CommandPDF, () => {
                    // The save dialog proposes Dokument.pdf with a generic binary content type.
                    // The bytes are written only when the dialog returns true.
                    var args = new SaveFileDialogModel(this) {ContentType = "application/octet-stream", FileName = "Dokument.pdf"};
                    if (Resolve<IDialogService>().ShowDialog(args) == true) {
                        args.Content.WriteAllBytes(pdf);
                    }
                });
            }
        }
    }

}
