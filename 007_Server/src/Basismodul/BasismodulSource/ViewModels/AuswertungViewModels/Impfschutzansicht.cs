/*
 * Shows one SchülerBewegung and its student for the measles vaccination view. The constructor
 * loads the item named by the reference arguments and wraps it and its Schüler in the Bewegung and
 * Schüler view models. Close, save and print are relay commands that each property read builds
 * anew. Print opens a direct form print with a fixed form name and the referenced id.
 * EnumRemoteFetchPaths names the dotted paths below User, Bewegung and Schüler that are listed for
 * remote fetching, mostly the Masern fields.
 */
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using RenriNex.Remoting.Server;
using System.Windows.Input;
using System.Data;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    [Workflow(typeof(AclWorkflow<>), typeof(ItemContextWorkflow<>), typeof(SaveWorkflow<>))]
    [AclWorkflow("SchuelerLesen", Aendern = "SchuelerAendern")]
    public class Impfschutzansicht : ViewModel, IRemoteFetchHint
    {
        /// <summary>
        /// args must reference a SchülerBewegung, since GetItem is typed to it. Both view models
        /// are built while the transaction is still open.
        /// </summary>
        public Impfschutzansicht(ViewModel owner, ItemReferenceArgs args)
            : base(owner)
        {
            RegisterInstance(ViewModelMode.Ansicht);

            var context = Resolve<BasisItemContext>();
            using (var tx = context.BeginTransaction())
            {
                var bewegung = tx.GetItem<SchülerBewegung>(args.GetReference());
                Bewegung = new SchülerBewegungViewModel(this, bewegung);
                // The student is taken from the loaded movement, so it is not looked up separately
                // and always belongs to the same Bewegung.
                Schüler = new SchüleransichtViewModel(this, bewegung.Schüler, ViewModelMode.Ansicht);
            }
        }

        [Remote(Fetch = true)]
        public ICommand CommandClose
        {
            get { return new RelayCommand(p => Resolve<INavigationService>().BrowseBack()); }
        }

        [Remote(Fetch = true)]
        public ICommand CommandSave
        {
            // Saves through the resolved BasisItemContext, cast to ItemContext to reach its Save
            // overload, at ReadCommitted isolation.
            get { return new RelayCommand(p => ((ItemContext)Resolve<BasisItemContext>()).Save(IsolationLevel.ReadCommitted)); }
        }

        [Remote(Fetch = true)]
        public ICommand CommandPrint
        {
            get { return new RelayCommand(p => DoPrint(p)); }
        }

        [Remote(Fetch = true)]
        public User User
        {
            get
            {
                return Resolve<UserSessionState>().User;
            }
        }

        [Remote(Fetch=true)]
		public BasisItemViewModel Bewegung { get; }

        [Remote(Fetch = true)]
        public SchüleransichtViewModel Schüler { get; }
        /// <summary>
        /// EmpfängerIds is the Id, as a string, of the reference from the resolved
        /// ItemReferenceArgs. The null-conditional makes it null when GetReference returns null.
        /// </summary>
        private void DoPrint(object p) {
            var navigation = Resolve<INavigationService>();
            var args = new FormularEditorWorkflowArgs {
                IsSystem = true, Definition = "SchülerBewegung", Name = "Masern Impfschutz-Übermittlungsbogen",
                EmpfängerIds = Resolve<ItemReferenceArgs>().GetReference()?.Id.ToString()
            };
            NavigationContextHelper.BrowseTo<FormularPrintDirectWorkflow>(navigation, args);
        }
        public void EnumRemoteFetchPaths(RemoteFetchPathCollection remoteFetchPaths)
        {
            // Each path starts at a Remote property of this class. User.AclSchuelerAendern carries
            // the same right name as the Aendern value in the AclWorkflow attribute.
            remoteFetchPaths.Add("User.AclSchuelerAendern");
            remoteFetchPaths.Add("Bewegung.Model.Schüler.NameVorname");

            remoteFetchPaths.Add("Schüler.Name");
            remoteFetchPaths.Add("Schüler.Vorname");
            remoteFetchPaths.Add("Schüler.Geburtsdatum");
            remoteFetchPaths.Add("Schüler.Adresse.PLZ");
            remoteFetchPaths.Add("Schüler.Ort");
            remoteFetchPaths.Add("Schüler.Ortsteil");
            remoteFetchPaths.Add("Schüler.Adresse.Strasse");

            // The Masern paths below are the student fields shown in this view. A field left out
            // here is not named for remote fetching.
            remoteFetchPaths.Add("Schüler.MasernImpfnachweisDatum");
            remoteFetchPaths.Add("Schüler.MasernImpfausweis");
            remoteFetchPaths.Add("Schüler.MasernAnlageUntersuchungsheft");
            remoteFetchPaths.Add("Schüler.MasernAerztlicheBescheinigung");
            remoteFetchPaths.Add("Schüler.MasernBescheinigungBehoerde");
            remoteFetchPaths.Add("Schüler.MasernImmunitaet");
            remoteFetchPaths.Add("Schüler.MasernKontraindikation");
            remoteFetchPaths.Add("Schüler.MasernImmunitaetBehoerde");
            remoteFetchPaths.Add("Schüler.MasernKeinNachweis");
            remoteFetchPaths.Add("Schüler.MasernNachweisUnklar");
            remoteFetchPaths.Add("Schüler.MasernImpfschutzSpaeter");
            remoteFetchPaths.Add("Schüler.MasernMeldungDatum");
            remoteFetchPaths.Add("Schüler.MasernKommentar");
        }
    }
}
