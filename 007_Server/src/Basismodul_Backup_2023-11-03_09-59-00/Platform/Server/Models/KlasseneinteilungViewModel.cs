/*
 * Exposes one Klasseneinteilung to the client. It gives the stage as text and its classes ordered
 * by Bezeichnung. Two visibility flags depend on the division's counts. Two commands open the
 * classless view or the assignment workflow, passing the division's KlassenstufePartition.
 */
namespace RenriNex.ValreRix.Basismodul
{
	using RenriNex.ValreRix.Platform;
	using RenriNex.Remoting.Server;
	using RenriNex.ViewModels.Server;
	using RenriNex.ViewModels;
	using System.Linq;

	[ModelType(typeof(Klasseneinteilung))]
	public class KlasseneinteilungViewModel : PlatformViewModel
	{
		private readonly Klasseneinteilung klasseneinteilung;

		public KlasseneinteilungViewModel(ViewModel owner, Klasseneinteilung klasseneinteilung)
			: base(owner, klasseneinteilung)
		{
			this.klasseneinteilung = klasseneinteilung;
		}

		[Remote]
		public string Klassenstufe
		{
			get { return klasseneinteilung.Klassenstufe.ToString(); }
		}

		[Remote]
		public System.Windows.Input.ICommand CommandGoToKlassenlose
		{
			get { return Store.GetCommand(() => CommandGoToKlassenlose, () => NavigationContext.BrowseTo<KlassenloseAnsichtViewModel>(new KlassenstufePartitionArgs(klasseneinteilung.KlassenstufePartition))); }
		}

		[Remote(Fetch = true)]
		public ViewModelCollection Klassen
		{
			get
			{
				// Sorting is handed to the collection as a delegate over the division's Klassen,
				// ordered by Bezeichnung.
				return Store.GetConst(() => Klassen, () => new ViewModelCollection<Klasse>(this, klasseneinteilung.Klassen, ks => ks.OrderBy(k => k.Bezeichnung)));
			}
		}

		[Remote]
		public System.Windows.Visibility HeaderVisibility
		{
			get
			{
				// Visible if either classless count is nonzero; if both are 0 it is Hidden, which
				// keeps its space.
				return klasseneinteilung.KlassenloseSchülerBewegungenAktuell.Count != 0 || klasseneinteilung.KlassenloseSchülerBewegungenAbgegangen.Count != 0 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
			}
		}

		[Remote]
		public System.Windows.Input.ICommand CommandEinteilung
		{
			get { return Store.GetCommand(() => CommandEinteilung, () => NavigationContext.BrowseTo<KlasseneinteilungWorkflow>(new KlassenstufePartitionArgs(klasseneinteilung.KlassenstufePartition))); }
		}

		[Remote]
		public System.Windows.Visibility CommandEinteilungVisibility
		{
			// Shown only for the running school year with at least one current movement; otherwise
			// Collapsed.
			get { return klasseneinteilung.IsLaufendesSchuljahr && klasseneinteilung.SchülerBewegungenAktuellCount > 0 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed; }
		}

		public User User
		{
			get { return Resolve<UserSessionState>().User; }
		}
	}
}
