/*
 * Shows the pupils of one Klassenstufe and school year who have no class, split into current and
 * departed ones, both taken from a Klasseneinteilung. The constructor resolves the school year and
 * preloads pupil, guardian and address data in one read transaction. Both lists are built once and
 * cached. The remaining properties expose form and list selectors, commands to add an applicant,
 * open the class assignment or the LLS registration form, and the visibility rules for those
 * commands.
 */
using RenriNex.Bind;
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using RenriNex.ViewModels.Subscription;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace RenriNex.ValreRix.Basismodul
{
    [Workflow(typeof(AclWorkflow<>), typeof(ItemContextWorkflow<>), typeof(SaveWorkflow<>), typeof(SaveFooterWorkflow<>))]
    [AclWorkflow("SchuelerLesen")]
    [DisplayName("Klassenlose Schüler")]
    public class KlassenloseAnsichtViewModel : ViewViewModel
    {
        readonly BasisItemContext context;
        readonly FileSystemService fileSystemService;
        readonly Klasseneinteilung klasseneinteilung;
        readonly LabelModel stufe;
        readonly int schuljahr;
        public KlassenloseAnsichtViewModel(ViewModel owner, KlassenstufePartitionArgs args) : base(owner)
        {
            context = Resolve<BasisItemContext>();
            fileSystemService = Resolve<FileSystemService>();
            klasseneinteilung = new Klasseneinteilung(context, args.Klassenstufe, args.Schuljahr);
            stufe = new LabelModel(this);
            ValueBindingHelper.ToSource(stufe.BindValue(), klasseneinteilung, x => x.Klassenstufe);

            // Without a year in the arguments the school's current year is used; this year also
            // feeds the partition strings of Formulare and Listen.
            schuljahr = args.Schuljahr.HasValue ? args.Schuljahr.Value : context.Schule.LaufendesSchuljahr.Value;
            Klassenstufe klassenstufe = args.Klassenstufe;

            // The three query results are not kept; each query runs only to fetch the Schüler of
            // the matching SchülerBewegungen together with one guardian relation, Mutter, Vater or
            // Sonstige, and that guardian's Adresse.
            using (ItemContextTransaction<BasisItemContext> tr = context.BeginTransaction(IsolationLevel.ReadCommitted))
            {
                tr.Query<SchülerBewegung>()
                    .WhereSchuljahr(schuljahr, tr)
                    .WhereKlassenstufe(klassenstufe)
                    .Fetch(bew => bew.Schüler).ThenFetch(s => s.Mutter).ThenFetch(s => s.Adresse)
                    .ToList();
                tr.Query<SchülerBewegung>()
                    .WhereSchuljahr(schuljahr, tr)
                    .WhereKlassenstufe(klassenstufe)
                    .Fetch(bew => bew.Schüler).ThenFetch(s => s.Vater).ThenFetch(s => s.Adresse)
                    .ToList();
                tr.Query<SchülerBewegung>()
                    .WhereSchuljahr(schuljahr, tr)
                    .WhereKlassenstufe(klassenstufe)
                    .Fetch(bew => bew.Schüler).ThenFetch(s => s.Sonstige).ThenFetch(s => s.Adresse)
                    .ToList();
            }
        }
        public Klasseneinteilung Klasseneinteilung => klasseneinteilung;

        public ViewModelCollection SchülerBewegungenAktuell
        {
            get
            {
                // Created on first access by GetConst, ordered by Name and then Vorname.
                return Store.GetConst(() => SchülerBewegungenAktuell, () =>
                {
                    var sorted = klasseneinteilung.KlassenloseSchülerBewegungenAktuell
                        .OrderBy(bew => bew.Schüler.Name)
                        .ThenBy(bew => bew.Schüler.Vorname);
                    return new ViewModelCollection(this, sorted);
                });
            }
        }
        public ViewModelCollection SchülerBewegungenAbgegangen
        {
            get
            {
                // Same ordering as SchülerBewegungenAktuell, applied to the departed pupils.
                return Store.GetConst(() => SchülerBewegungenAbgegangen, () =>
                {
                    var sorted = klasseneinteilung.KlassenloseSchülerBewegungenAbgegangen
                        .OrderBy(bew => bew.Schüler.Name)
                        .ThenBy(bew => bew.Schüler.Vorname);
                    return new ViewModelCollection(this, sorted);
                });
            }
        }
        public LabelModel Stufe => stufe;

        public ICommand CommandAddSchüler
        {
            get
            {
                // Does nothing unless the Klassenstufe is Bewerber; VisibilityAddSchüler shows the
                // button under the same condition.
                return Store.GetCommand(() => CommandAddSchüler, () =>
                {
                    if (klasseneinteilung.Klassenstufe == Klassenstufe.Bewerber)
                    {
                        Resolve<INavigationService>().BrowseTo<NeuerSchülerWorkflow>();
                    }
                });
            }
        }
        public Visibility VisibilityAddSchüler
        {
            get
            {
                if (klasseneinteilung.Klassenstufe == Klassenstufe.Bewerber)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }
        public FormularAuswahlCoreViewModel Formulare
        {
            get
            {
                // The editor arguments carry the Klassenstufe, the resolved school year and the
                // school as one partition string.
                return Store.GetConst(() => Formulare, () => new FormularAuswahlCoreViewModel(this, "SchülerBewegung",
                    new FormularEditorWorkflowArgs
                    {
                        KlassePartition = new KlassePartition(klasseneinteilung.Klassenstufe, schuljahr, context.Schule).ToArgsString()
                    }));
            }
        }
        public ListenlayoutAuswahlCoreViewModel Listen
        {
            get
            {
                // Same partition as Formulare, but for list layouts of Schüler.
                return Store.GetConst(() => Listen, () => new ListenlayoutAuswahlCoreViewModel(this, "Schüler",
                    new ListenlayoutWorkflowArgs
                    {
                        KlassePartition = new KlassePartition(klasseneinteilung.Klassenstufe, schuljahr, context.Schule).ToArgsString()
                    }));
            }
        }
        public ICommand BrowseToKlasseneinteilung
        {
            get
            {
                return Store.GetCommand(() => BrowseToKlasseneinteilung, () =>
                {
                    // Only the Klassenstufe is passed on; the school year of this view is not.
                    Resolve<INavigationService>().BrowseTo<KlasseneinteilungWorkflow>(new KlassenstufePartitionArgs(klasseneinteilung.Klassenstufe));
                });
            }
        }
        public Visibility CommandEinteilungVisibility
        {
            get
            {
                // Visible only in the current school year and when at least one SchülerBewegung is
                // counted as current.
                if (!klasseneinteilung.IsLaufendesSchuljahr)
                {
                    return Visibility.Collapsed;
                }
                if (klasseneinteilung.SchülerBewegungenAktuellCount <= 0)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }
        public ICommand CommandLLSAnmeldeformular
        {
            get
            {
                return Store.GetCommand(() => CommandLLSAnmeldeformular, () =>
                {
                    // Passes the current classless SchülerBewegungen to the LLS registration form.
                    Resolve<INavigationService>().BrowseTo<LLSAnmeldeformularWorkflow>(new LLSAnmeldeformularWorkflowArgs(klasseneinteilung.KlassenloseSchülerBewegungenAktuell));
                });
            }
        }
        public User User
        {
            // Resolved on every read from the user session state.
            get { return Resolve<UserSessionState>().User; }
        }
    }
}
