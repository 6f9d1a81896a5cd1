/*
 * Dialog model that shows a PDF and can send it to a desktop print module. The PDF bytes are
 * wrapped as BinaryData in a delayed step. The print command registers that data for download and
 * messages the desktop side with a URL built from the token.
 */
using RenriNex.Ambassador.Platform;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.Reporting.PDFGhostscript;
using RenriNex.ViewModels;
using GenericParsing;
using Newtonsoft.Json;
using ReportCarry.RemotingService;
using System;
using System.Windows.Input;

namespace RenriNex.ValreRix.Basismodul
{
    public class PdfViewerViewModel : DialogModel
    {
        /// <summary>
        /// Identifies this viewer both in the print arguments and in Send.
        /// </summary>
        private readonly Guid instanceId = Guid.NewGuid();
        public PdfViewerViewModel(ViewModel owner, byte[] pdf, string fileType, string titel) : base(owner)
        {
            var desktopService = Resolve<IDesktopService>();
            var session = Resolve<BrowserSessionState>();
            CommandPrint = new RelayCommand(p =>
            {
                // The token from DownloadService makes the PDF reachable under /download?query=
                // followed by the token; the arguments go to the PdfPrinter module as JSON.
                Guid token = DownloadService.Instance.Register(PdfUrl);
                Ambassador.Platform.DesktopMessage msg = new Ambassador.Platform.DesktopMessage(Ambassador.Platform.DesktopModuleDescription.PdfPrinter, Newtonsoft.Json.JsonConvert.SerializeObject(new PdfPrinterArgs
                {
                    PdfUrl = $"/download?query={token}",
                    Token = AppToken.Guid,
                    InstanceId = this.instanceId
                }));
                new Ambassador.Platform.DesktopDialogModel(this).Send(msg, instanceId);
            });

            Delay(() =>
            {
            if (String.IsNullOrWhiteSpace(titel))
            {
                titel = "Anhang";
            }
            // PdfUrl stays unset until this delayed action runs.
            PdfUrl = new BinaryData(this, pdf, "application/pdf", null);
            });
        }
        public BinaryData PdfUrl
        {
            get { return Store.Get(() => PdfUrl); }
            set { Store.Set(() => PdfUrl, value); }
        }
        [Remote(Fetch = true)]
        public int Rotate { get; set; }
        [Remote(Fetch =true)]
        public ICommand CommandPrint { get; }
    }
}
