/*
 * Backs the start page. It offers navigation commands to the main areas and loads a news text from
 * a web service in the background. The constructor reads the school's serial and licensee, builds
 * the request address from them plus the application and .NET versions, and fetches the text on a
 * separate thread. The response, or the error message on failure, is passed back through the
 * synchronization context captured at construction and stored in News. NewsSource builds a second
 * address with the same parameters except the .NET version.
 */
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Input;
using RenriNex.Entities;
using RenriNex.Remoting.Server;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using RenriNex.WebHelper;
using Application = System.Windows.Forms.Application;

namespace RenriNex.ValreRix.Basismodul
{
    public class StartseiteModel : ViewViewModel
    {
        public StartseiteModel(ViewModel owner) : base(owner)
        {
            var context = Resolve<ItemPersistenceService<BasisItemContext>>().CreateContext(this);

            string serial = context.Schule.Serial;
            string serialname = context.Schule.Lizenznehmer;

            var showLogoUrl = $"https://news.example/schulenews/index365.php?serial={serial}&serialname={serialname}&version={Application.ProductVersion}&clr={DotNetVersion.CheckFor45PlusVersion()}";

            // Captured here on the constructing thread, because inside the new thread Current
            // would not refer to this context.
            var syncContext = SynchronizationContext.Current;

            // Marked as a background thread so an unfinished request does not keep the process
            // alive at exit.
            Thread thread = new(() =>
            {
                try
                {
                    using HttpWebResponse httpWebResponse = (HttpWebResponse)WebRequestFactory.CreateWebRequest(showLogoUrl).GetResponse();
                    using Stream stream = httpWebResponse.GetResponseStream();
                    using StreamReader responseStreamReader = new(stream, Encoding.UTF8);
                    var news = responseStreamReader.ReadToEnd();
                    // News is assigned through the captured context, not directly from the worker
                    // thread. Success uses Invoke, while the error paths use BeginInvoke.
                    syncContext.Invoke(() => News = news);
                }
                catch (WebException ex)
                {
                    // Only WebException and IOException are caught, and the exception message
                    // itself becomes the displayed news text.
                    syncContext.BeginInvoke(() => News = ex.Message);
                }
                catch (IOException ex)
                {
                    syncContext.BeginInvoke(() => News = ex.Message);
                }
            })
            { IsBackground = true };
            thread.Start();
        }

        [Remote]
        public string Q { get; set; }

        [Remote]
        public ICommand GoToSuche
        {
            get
            {
                // Search opens only for a query with visible characters; a null, empty or
                // whitespace Q does nothing.
                return Store.GetCommand(() => GoToSuche, () =>
                {
                    if (string.IsNullOrWhiteSpace(Q))
                        return;
                    Resolve<INavigationService>().BrowseTo<SucheWorkflow>(new SucheWorkflowArgs { Q = Q });
                });
            }
        }

        [Remote]
        public ICommand GoToKlassenübersicht
        {
            get
            {
                return Store.GetCommand(() => GoToKlassenübersicht, () => Resolve<INavigationService>().BrowseTo<KlassenübersichtWorkflow>(null));
            }
        }

        [Remote]
        public ICommand GoToSchülerliste
        {
            get
            {
                return Store.GetCommand(() => GoToSchülerliste, () => Resolve<INavigationService>().BrowseTo<ListenlayoutAuswahlViewModel>(null));
            }
        }

        [Remote]
        public ICommand GoToLLSübersicht
        {
            get
            {
                return Store.GetCommand(() => GoToLLSübersicht, () => Resolve<INavigationService>().BrowseTo<LLSÜbersichtViewModel>(null));
            }
        }

        [Remote]
        public ICommand GoToMitarbeiterübersicht
        {
            get
            {
                return Store.GetCommand(() => GoToMitarbeiterübersicht, () => Resolve<INavigationService>().BrowseTo<MitarbeiterübersichtWorkflow>(null));
            }
        }

        [Remote]
        public ICommand GoToFormulare
        {
            get
            {
                return Store.GetCommand(() => GoToFormulare, () => Resolve<INavigationService>().BrowseTo<FormularAuswahlViewModel>(null));
            }
        }

        [Remote]
        public ICommand GoToStala
        {
            get
            {
                return Store.GetCommand(() => GoToStala, () => Resolve<INavigationService>().BrowseTo<StatistikauswahlViewModel>(null));
            }
        }

        [Remote]
        public ICommand GoToSchulansicht
        {
            get
            {
                return Store.GetCommand(() => GoToSchulansicht, () => Resolve<INavigationService>().BrowseTo<SchuleStammdatenAnsichtViewModel>(null));
            }
        }

        public string NewsSource
        {
            get
            {
                // Built through Store.GetConst from a freshly created BasisItemContext, like the
                // constructor's address, but without the clr parameter.
                return Store.GetConst(() => NewsSource,
                    () =>
                    {
                        var context = Resolve<ItemPersistenceService<BasisItemContext>>().CreateContext(this);

                        string serial = context.Schule.Serial;
                        string serialname = context.Schule.Lizenznehmer;

                        return string.Format("https://news.example/schulenews/index365.php?serial={0}&serialname={1}&version={2}",
                                            serial, serialname, Application.ProductVersion);
                    });
            }
        }

        public string News
        {
            // Holds either the downloaded news text or the message of a caught request error.
            get { return Store.Get(() => News); }
            set { Store.Set(() => News, value); }
        }
    }
}
