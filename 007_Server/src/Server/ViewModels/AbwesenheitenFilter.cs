/*
 * Holds the period filter of the absence overview. FilterType chooses a school year, a free date
 * range or no limit, and Zeitraum turns the current choice into a Zeitraum. In school-year mode
 * the date pickers are filled from that year's period while suppressUpdate is raised, so these
 * programmatic writes do not fire ZeitraumChanged. User edits to the pickers, or a change of type
 * or year, fire it once.
 */
using RenriNex.Remoting;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using System;

namespace RenriNex.ValreRix.Basismodul
{
	public class AbwesenheitenFilterViewModel : ViewModel
	{
		private readonly BasisItemContext context;
		private FilterType filterType;
		/// <summary>
		/// Nesting counter; while it is nonzero, OnFilterChanged swallows events.
		/// </summary>
		private int suppressUpdate;
		private int filterSchuljahr;

		static AbwesenheitenFilterViewModel()
		{
			// Registers the FilterType enum with EnumDefinition once, before any instance exists.
			EnumDefinition.RegisterEnumType(typeof(FilterType));
		}

		public AbwesenheitenFilterViewModel(ViewModel owner) : base(owner)
		{
			context = Resolve<BasisItemContext>();

			AbwesenheitenFilterVon = new NullableDatePickerModel(this);
			AbwesenheitenFilterVon.ValueChanged += (sender, e) => OnFilterChanged(EventArgs.Empty);

			AbwesenheitenFilterBis = new NullableDatePickerModel(this);
			AbwesenheitenFilterBis.ValueChanged += (sender, e) => OnFilterChanged(EventArgs.Empty);

			// ZeitraumChanged has no subscribers yet, so these setters only update state and
			// pickers.
			FilterType = FilterType.Schuljahr;
			FilterSchuljahr = Resolve<BasisItemContext>().Schule.LaufendesSchuljahr.Value;

			// Needed because the setters above skip the refill when a value equals the field's
			// current value.
			UpdateAbwesenheitenFilter();
		}

		public event EventHandler ZeitraumChanged;

		[Remote(Fetch = true)]
		public FilterType FilterType
		{
			get => filterType;
			set
			{
				// Unchanged values trigger neither a refill nor an event.
				if (filterType != value)
				{
					filterType = value;
					UpdateAbwesenheitenFilter();
					OnFilterChanged(EventArgs.Empty);
				}
			}
		}

		[Remote(Fetch = true)]
		public int FilterSchuljahr
		{
			get => filterSchuljahr;
			set
			{
				if (filterSchuljahr != value)
				{
					filterSchuljahr = value;
					UpdateAbwesenheitenFilter();
					OnFilterChanged(EventArgs.Empty);
				}
			}
		}

		[Remote(Fetch = true)]
		public NullableDatePickerModel AbwesenheitenFilterVon { get; }

		[Remote(Fetch = true)]
		public NullableDatePickerModel AbwesenheitenFilterBis { get; }


		private void UpdateAbwesenheitenFilter()
		{
			// In other modes the pickers keep whatever the user entered.
			if (filterType == FilterType.Schuljahr)
			{
				var z = GetZeitraumSchuljahr();
				// The two assignments raise ValueChanged; the counter keeps them from reaching
				// ZeitraumChanged.
				suppressUpdate += 1;
				AbwesenheitenFilterVon.Value = z.Start;
				AbwesenheitenFilterBis.Value = z.End;
				suppressUpdate -= 1;
			}
		}

		protected virtual void OnFilterChanged(EventArgs e)
		{
			if (suppressUpdate == 0)
			{
				ZeitraumChanged?.Invoke(this, e);
			}
		}

		private Zeitraum GetZeitraumSchuljahr()
		{
			return context.BundeslandInfo.GetSchuljahrzeitraum(filterSchuljahr);
		}

		public Zeitraum Zeitraum
		{
			get
			{
				if (FilterType == FilterType.Schuljahr)
				{
					return GetZeitraumSchuljahr();
				}
				else if (FilterType == FilterType.Zeitraum)
				{
					// An empty picker means no bound on that side, via DateTime.MinValue or
					// MaxValue.
					var von = AbwesenheitenFilterVon.Value ?? DateTime.MinValue;
					var bis = AbwesenheitenFilterBis.Value ?? DateTime.MaxValue;
					return new Zeitraum(von, bis);
				}
				else
				{
					// Any other FilterType value yields an unbounded period.
					return new Zeitraum(DateTime.MinValue, DateTime.MaxValue);
				}
			}
		}
	}
}
