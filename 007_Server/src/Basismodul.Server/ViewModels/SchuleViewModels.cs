/*
 * Overview page for school master data. It shows the school, counts of person, health insurer,
 * doctor and other-school records, and how many of each are orphaned. Its commands browse to the
 * related pages. All counts are computed once in the constructor inside one transaction and
 * exposed as read-only properties. The Schule view model and most commands are obtained through
 * Store when first read. Editing is gated by SchuleAendern through the Aendern setting.
 */
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;

namespace RenriNex.ValreRix.Basismodul
{
    [Workflow(typeof(AclWorkflow<>), typeof(ItemContextWorkflow<>), typeof(PageWorkflow<>), typeof(SaveWorkflow<>), typeof(SaveFooterWorkflow<>))]
    [AclWorkflow(Aendern = "SchuleAendern")]
    [DisplayName("Schulstammdaten")]
    public class SchuleStammdatenAnsichtViewModel : ViewViewModel
    {
        public SchuleStammdatenAnsichtViewModel(ViewModel owner)
            : base(owner)
        {
            var context = this.Resolve<BasisItemContext>();
            using (var tx = context.BeginTransaction())
            {
                // All students are loaded once so the orphan checks below run in memory; each
                // check scans every student for each record.
                var schüler = tx.Query<Schüler>().ToList();
                this.ErzbPersonCount = tx.Query<ErzbPerson>().Count();
                // ErzbPerson counts come from query helpers, unlike the in-memory checks used for
                // the other record kinds.
                this.ErzbPersonVerwaistCount = tx.Query<ErzbPerson>().WhereVerwaist().Count();
                this.ErzbPersonDuplikatCount = tx.Query<ErzbPerson>().CountDuplikat();
                var krankenkassen = tx.Query<Krankenkasse>().ToList();
                this.KrankenkasseCount = krankenkassen.Count;
                // A Krankenkasse counts as orphaned when no student references it.
                this.KrankenkasseVerwaistCount = krankenkassen.Count(k => !schüler.Any(s => s.Krankenkasse == k));
                var ärzte = tx.Query<Arzt>().ToList();
                this.ArztCount = ärzte.Count;
                // A doctor is orphaned only if no student references it and it is not the school's
                // Notfallmediziner. With three doctors, one used by a student and one serving as
                // Notfallmediziner, the count is 1.
                this.ArztVerwaistCount = ärzte.Count(a => !schüler.Any(s => s.Arzt == a) && context.Schule.Notfallmediziner != a);
                var fremdschulen = tx.Query<Fremdschule>().ToList();
                this.FremdschuleCount = fremdschulen.Count;
                this.FremdschuleVerwaistCount = fremdschulen.Count(f => !schüler.Any(s => s.WeiterfuehrendeSchule == f));
            }
            // Built once here, unlike the other navigation commands, which come from Store when
            // first read.
            this.CommandDatenschutz = new RelayCommand(p => this.Resolve<INavigationService>().BrowseTo(typeof(DatenschutzViewModel)));
        }

        public int ErzbPersonCount { get;}

        public int ErzbPersonVerwaistCount { get; }

        public int ErzbPersonDuplikatCount { get; }

        public int KrankenkasseCount { get; }

        public int KrankenkasseVerwaistCount { get; }

        public int ArztVerwaistCount { get; }

        public int ArztCount { get; }

        public int FremdschuleCount { get; }

        public int FremdschuleVerwaistCount { get; }
        
        public SchulansichtViewModel Schule
        {
            get
            {
                // Obtained through Store.GetConst, keyed by this property; it shows the context's
                // school in Ansicht mode.
                return this.Store.GetConst(() => this.Schule, () => new SchulansichtViewModel(this, this.Resolve<BasisItemContext>().Schule, ViewModelMode.Ansicht));
            }
        }

        public ICommand CommandSchulansicht
        {
            get
            {
                // Browses to SchulansichtWorkflow rather than directly to a view model.
                return this.Store.GetCommandBrowseTo(() => this.CommandSchulansicht, this.Resolve<INavigationService>(), typeof(SchulansichtWorkflow));
            }
        }

        public ICommand CommandDatenschutz { get; }

        public ICommand CommandArztÜbersicht
        {
            get
            {
                return this.Store.GetCommandBrowseTo(() => this.CommandArztÜbersicht, this.Resolve<INavigationService>(), typeof(ArztÜbersichtViewModel));
            }
        }

        public ICommand CommandKrankenkasseÜbersicht
        {
            get
            {
                return this.Store.GetCommandBrowseTo(() => this.CommandKrankenkasseÜbersicht, this.Resolve<INavigationService>(), typeof(KrankenkasseÜbersichtViewModel));
            }
        }

        public ICommand CommandFremdschuleÜbersicht
        {
            get
            {
                return this.Store.GetCommandBrowseTo(() => this.CommandFremdschuleÜbersicht, this.Resolve<INavigationService>(), typeof(FremdschuleÜbersichtViewModel));
            }
        }

        public ICommand CommandErzbPersonDuplikat
        {
            get
            {
                return this.Store.GetCommandBrowseTo(() => this.CommandErzbPersonDuplikat, this.Resolve<INavigationService>(), typeof(ErzbPersonDuplikatWorkflow));
            }
        }

        public User User
        {
            get
            {
                // Read from the session state on every access.
                return this.Resolve<UserSessionState>().User;
            }
        }

        private void pc(object p)
        {
            this.Resolve<INavigationService>().BrowseTo<DatenschutzViewModel>();
        }
    }
}
