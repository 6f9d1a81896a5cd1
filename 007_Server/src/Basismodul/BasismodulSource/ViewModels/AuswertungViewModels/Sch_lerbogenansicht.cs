/*
 * Shows one SchülerBewegung with its student as the full pupil sheet, with the same loading as the
 * measles view. The constructor loads the item in a transaction and wraps it and its Schüler in
 * view models. Close, save and two print commands are offered; both prints use the same form
 * definition and recipient id and differ only in the form name. EnumRemoteFetchPaths lists the
 * student's personal, family, school and health paths. It repeats one block of paths for each of
 * the three parent entries.
 */
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using System.Windows.Input;
using System.Data;
using RenriNex.ViewModels;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    [Workflow(typeof(AclWorkflow<>), typeof(ItemContextWorkflow<>), typeof(SaveWorkflow<>))]
    [AclWorkflow("SchuelerLesen", Aendern = "SchuelerAendern")]
    public class Schülerbogenansicht : ViewModel, IRemoteFetchHint
    {
        /// <summary>
        /// args must reference a SchülerBewegung. The Bewegung and Schüler view models are created
        /// before the transaction is disposed, and both properties are get-only, so only this
        /// constructor sets them.
        /// </summary>
        public Schülerbogenansicht(ViewModel owner, ItemReferenceArgs args)
            : base(owner)
        {
            RegisterInstance(ViewModelMode.Ansicht);

            var context = Resolve<BasisItemContext>();
            using (var tx = context.BeginTransaction())
            {
                var bewegung = tx.GetItem<SchülerBewegung>(args.GetReference());
                Bewegung = new SchülerBewegungViewModel(this, bewegung);
                // Schüler comes from bewegung.Schüler in Ansicht mode, so both properties describe
                // the same loaded movement.
                Schüler = new SchüleransichtViewModel(this, bewegung.Schüler, ViewModelMode.Ansicht);
            }
        }

        [Remote(Fetch = true)]
        public ICommand CommandClose
        {
            // Browses back through the navigation service. A new RelayCommand is returned on every
            // read of the property.
            get { return new RelayCommand(p => Resolve<INavigationService>().BrowseBack()); }
        }

        [Remote(Fetch = true)]
        public ICommand CommandSave
        {
            // Saves through the resolved BasisItemContext, cast to ItemContext, with ReadCommitted
            // isolation. Edits made in either child view model are saved through this same call.
            get { return new RelayCommand(p => ((ItemContext)Resolve<BasisItemContext>()).Save(IsolationLevel.ReadCommitted)); }
        }

        [Remote(Fetch = true)]
        public ICommand CommandPrint
        {
            get { return new RelayCommand(p => DoPrint(p)); }
        }


        [Remote(Fetch = true)]
        public ICommand CommandPrintPageOne
        {
            // Same as CommandPrint, except the form is "Schülerbogen 1-seitig" instead of
            // "Schülerbogen".
            get { return new RelayCommand(p => DoPrintPageOne(p)); }
        }
        
        [Remote(Fetch=true)]
        public User User { get { return Resolve<UserSessionState>().User; } }

        [Remote(Fetch=true)]
		public BasisItemViewModel Bewegung { get; }

        [Remote(Fetch = true)]
        public SchüleransichtViewModel Schüler { get; }

        /// <summary>
        /// Each path starts at the User, Bewegung or Schüler property. Some values, such as
        /// Familiensprache and TeilnReligion, sit on the movement rather than on the student.
        /// </summary>
        public void EnumRemoteFetchPaths(RemoteFetchPathCollection remoteFetchPaths)
        {
            remoteFetchPaths.Add("User.AclSchuelerAendern");
            remoteFetchPaths.Add("Bewegung.Model.Schüler.NameVorname");

            remoteFetchPaths.Add("Schüler.Name");
            remoteFetchPaths.Add("Schüler.Vorname");
            remoteFetchPaths.Add("Schüler.Geschlecht");
            remoteFetchPaths.Add("Schüler.Geburtsdatum");
            remoteFetchPaths.Add("Schüler.Geburtsort");
            remoteFetchPaths.Add("Schüler.Nationalität");
            // This path and TeilnReligion below start at Bewegung, not Schüler.
            remoteFetchPaths.Add("Bewegung.Familiensprache");
            remoteFetchPaths.Add("Schüler.Konfession");
            remoteFetchPaths.Add("Bewegung.TeilnReligion");
            remoteFetchPaths.Add("Schüler.AbmeldungReligion");
            remoteFetchPaths.Add("Schüler.Adresse.PLZ");
            remoteFetchPaths.Add("Schüler.Ort");
            remoteFetchPaths.Add("Schüler.Ortsteil");
            remoteFetchPaths.Add("Schüler.Adresse.Strasse");
            remoteFetchPaths.Add("Schüler.Telefonbuchsuche.Telefon");
            // The lookup flags are listed next to Telefon so that the state of the phone lookup is
            // fetched together with the number.
            remoteFetchPaths.Add("Schüler.Telefonbuchsuche.IsLookupInProgress"); 
            remoteFetchPaths.Add("Schüler.Telefonbuchsuche.LookupSuccessful");
            remoteFetchPaths.Add("Schüler.Kindergarten");
            remoteFetchPaths.Add("Schüler.KindergartenSeit");

            // Eltern:
            foreach (var suffix in new string[] { "Mutter", "Vater", "Sonstige" })
            {
                remoteFetchPaths.Add("Schüler." + suffix);
                // Each parent entry exposes its own User path as well as the one added at the top.
                remoteFetchPaths.Add("Schüler." + suffix + ".User.AclSchuelerAendern");
                remoteFetchPaths.Add("Schüler." + suffix + ".Name");
                remoteFetchPaths.Add("Schüler." + suffix + ".Vorname");
                remoteFetchPaths.Add("Schüler." + suffix + ".VisibilityEintragEntfernen");
                remoteFetchPaths.Add("Schüler." + suffix + ".CommandEintragEntfernen");
            
                // The address, phone and e-mail fields lie under Detail.ErzbPerson.Adresse. The
                // two custody flags come from Detail itself.
                remoteFetchPaths.Add("Schüler." + suffix + ".Detail.ErzbPerson.Adresse.Strasse");
                remoteFetchPaths.Add("Schüler." + suffix + ".Detail.ErzbPerson.Adresse.PLZ");
                remoteFetchPaths.Add("Schüler." + suffix + ".Detail.ErzbPerson.Adresse.Ort");
                remoteFetchPaths.Add("Schüler." + suffix + ".Detail.ErzbPerson.Adresse.Ortsteil");
                remoteFetchPaths.Add("Schüler." + suffix + ".Detail.ErzbPerson.Adresse.TelefonPrivat");
                remoteFetchPaths.Add("Schüler." + suffix + ".Detail.ErzbPerson.Adresse.TelefonGeschaeftlich");
                remoteFetchPaths.Add("Schüler." + suffix + ".Detail.ErzbPerson.Adresse.Mobiltelefon");
                remoteFetchPaths.Add("Schüler." + suffix + ".Detail.ErzbPerson.Adresse.EMail");
                remoteFetchPaths.Add("Schüler." + suffix + ".Detail.IsErziehungsberechtigt");
                remoteFetchPaths.Add("Schüler." + suffix + ".Detail.HatAufenthaltsbestimmungsrecht");
            }

            remoteFetchPaths.Add("Schüler.DatumEinschulung");
            // Both IsVorzeitig and IsNotVorzeitig are listed, so both flags are fetched.
            remoteFetchPaths.Add("Schüler.IsVorzeitig");
            remoteFetchPaths.Add("Schüler.IsNotVorzeitig");
            remoteFetchPaths.Add("Schüler.ErsteZurückstellung");
            remoteFetchPaths.Add("Schüler.ZweiteZurückstellung");
            remoteFetchPaths.Add("Schüler.IsTeilnKooperationsjahr");
            remoteFetchPaths.Add("Schüler.IsTeilnSprachfoerder");
            remoteFetchPaths.Add("Schüler.Sehbeeintraechtigung");
            remoteFetchPaths.Add("Schüler.Hoerbeeintraechtigung");
            remoteFetchPaths.Add("Schüler.Sprachbeeintraechtigung");
            remoteFetchPaths.Add("Schüler.Beeintraechtigung");
            // The doctor is read through Name1 and Detail.Adresse. It also has a VisibilityDetail
            // flag, which the parent entries do not list.
            remoteFetchPaths.Add("Schüler.Arzt.Name1");
            remoteFetchPaths.Add("Schüler.Arzt.CommandEintragEntfernen");
            remoteFetchPaths.Add("Schüler.Arzt.VisibilityEintragEntfernen");
            remoteFetchPaths.Add("Schüler.Arzt.VisibilityDetail");
            remoteFetchPaths.Add("Schüler.Arzt.Detail.Adresse.TelefonGeschaeftlich");
            remoteFetchPaths.Add("Schüler.Arzt.Detail.Adresse.Strasse");
            remoteFetchPaths.Add("Schüler.Arzt.Detail.Adresse.PLZ");
            remoteFetchPaths.Add("Schüler.Arzt.Detail.Adresse.Ort");
            remoteFetchPaths.Add("Schüler.LetzteKlasse");
            remoteFetchPaths.Add("Schüler.EintrittHiesigeSchule");
            remoteFetchPaths.Add("Schüler.FreiwZurückAm");
            remoteFetchPaths.Add("Schüler.ZurückgetretenKlasse");
            remoteFetchPaths.Add("Schüler.ÜberweisungAm");
            remoteFetchPaths.Add("Schüler.ÜberweisungAn");
            remoteFetchPaths.Add("Schüler.ÜberweisungIsAngekommen");
            remoteFetchPaths.Add("Schüler.Schulbesuchsjahre");
            remoteFetchPaths.Add("Schüler.Schulpflichtjahre");
            remoteFetchPaths.Add("Schüler.TeilnahmeFördermaßnahmen");
            remoteFetchPaths.Add("Schüler.HasIndividuellerFoerderplan");
            remoteFetchPaths.Add("Schüler.TeilnahmeFreiwilligeUntVeranstaltung");
            // The school the student moves on to lists only its name and the remove command and
            // visibility, with no address paths.
            remoteFetchPaths.Add("Schüler.WeiterfuehrendeSchule.Name1");
            remoteFetchPaths.Add("Schüler.WeiterfuehrendeSchule.CommandEintragEntfernen");
            remoteFetchPaths.Add("Schüler.WeiterfuehrendeSchule.VisibilityEintragEntfernen");
            remoteFetchPaths.Add("Schüler.SchuelerbogenSonstiges");
        }

        /// <summary>
        /// Prints the full "Schülerbogen" form for the SchülerBewegung definition. EmpfängerIds is
        /// the referenced Id as a string, or null when GetReference returns null.
        /// </summary>
        private void DoPrint(object p)
        {
            var navigation = Resolve<INavigationService>();
            var args = new FormularEditorWorkflowArgs
            {
                IsSystem = true, 
                Definition = "SchülerBewegung", 
                Name = "Schülerbogen",
                EmpfängerIds = Resolve<ItemReferenceArgs>().GetReference()?.Id.ToString()
            };
            // Browses to the direct print workflow with these arguments. The print itself happens
            // in that workflow.
            NavigationContextHelper.BrowseTo<FormularPrintDirectWorkflow>(navigation, args);
        }

        /// <summary>
        /// Same arguments as DoPrint apart from the form name, which selects the one-page form.
        /// </summary>
        private void DoPrintPageOne(object p)
        {
            var navigation = Resolve<INavigationService>();
            var args = new FormularEditorWorkflowArgs
            {
                IsSystem = true,
                Definition = "SchülerBewegung",
                Name = "Schülerbogen 1-seitig",
                EmpfängerIds = Resolve<ItemReferenceArgs>().GetReference()?.Id.ToString()
            };
            NavigationContextHelper.BrowseTo<FormularPrintDirectWorkflow>(navigation, args);
        }

	}
}
