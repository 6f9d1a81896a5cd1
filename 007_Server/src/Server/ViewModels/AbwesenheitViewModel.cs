/*
 * Wraps one Abwesenheit entity as a single row of an absence list. If the resolved
 * ViewModelProperties report read-only access, Grund and the dates become labels; otherwise they
 * become a lookup and date pickers. In both cases bindings write the values back to the entity.
 * Tage and TageRelevant are recomputed from the entity on every read, so date changes only need to
 * re-raise their notifications. Number is assigned from outside to give the row's position in its
 * list.
 */
using RenriNex.Bind;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using System;
using System.ComponentModel;

namespace RenriNex.ValreRix.Basismodul
{
	public class AbwesenheitViewModel : ViewViewModel
	{
		/// <summary>
		/// Period handed to GetRelevanteTage; when null, TageRelevant uses the school year one
		/// below LaufendesSchuljahr instead.
		/// </summary>
		private readonly Zeitraum zeitraumRelevanteTage;
		private int number;

		public AbwesenheitViewModel(ViewModel owner, Abwesenheit abwesenheit, Zeitraum zeitraumRelevanteTage = null) : base(owner)
		{
			this.Abwesenheit = abwesenheit;
			this.zeitraumRelevanteTage = zeitraumRelevanteTage;

			// In read-only mode the controls are plain labels, and no change handlers are
			// attached.
			if (Resolve<ViewModelProperties>().Access == ViewModelAccess.ReadOnly)
			{
				Grund = new LabelModel(owner) { Value = abwesenheit.Grund?.Bezeichnung };
				VonDatum = new NullableDateLabelModel(this, "d");
				BisDatum = new NullableDateLabelModel(this, "d");
			}
			else
			{
				Grund = new StammdatenLookupModel<Abwesenheit>(this, abwesenheit, nameof(abwesenheit.Grund));
				VonDatum = new NullableDatePickerModel(this);
				// A new start date changes both derived counts, so both notifications are raised
				// for remote clients to refetch.
				VonDatum.ValueChanged += (sender, e) =>
				{
					RaisePropertyChanged(new PropertyChangedEventArgs(nameof(Tage)));
					RaisePropertyChanged(new PropertyChangedEventArgs(nameof(TageRelevant)));
				};
				BisDatum = new NullableDatePickerModel(this);
				BisDatum.ValueChanged += (sender, e) =>
				{
					RaisePropertyChanged(new PropertyChangedEventArgs(nameof(Tage)));
					RaisePropertyChanged(new PropertyChangedEventArgs(nameof(TageRelevant)));
				};
			}

			// GrundText has no backing field; this binding only raises its notification whenever
			// the entity's Grund changes.
			ValueBindingHelper.ToSource(ValueBindingHelper.BindAction(this, () => RaisePropertyChanged(new PropertyChangedEventArgs(nameof(GrundText)))), abwesenheit, nameof(abwesenheit.Grund));
			ValueBindingHelper.ToSource(VonDatum.BindValue(), abwesenheit, nameof(abwesenheit.VonDatum));
			ValueBindingHelper.ToSource(BisDatum.BindValue(), abwesenheit, nameof(abwesenheit.BisDatum));
		}

		public Abwesenheit Abwesenheit { get; }

		[Remote(Fetch = true)]
		public int Number
		{
			get => number;
			set
			{
				number = value;
				RaisePropertyChanged(new PropertyChangedEventArgs(nameof(Number)));
			}
		}

		[Remote(Fetch = true)]
		public ViewModelBase Grund { get; }

		[Remote(Fetch = true)]
		public string GrundText => Abwesenheit.Grund?.Bezeichnung ?? string.Empty;

		[Remote(Fetch = true)]
		public CommonControlModel<DateTime?> VonDatum { get; }

		[Remote(Fetch = true)]
		public CommonControlModel<DateTime?> BisDatum { get; }

		/// <summary>
		/// Inclusive count over the date parts: from day 3 to day 5 gives 2 + 1 = 3 days, and 0
		/// when either date is missing.
		/// </summary>
		[Remote(Fetch = true)]
		public int Tage => Abwesenheit.VonDatum.HasValue && Abwesenheit.BisDatum.HasValue
				? (int)(Abwesenheit.BisDatum.Value.Date - Abwesenheit.VonDatum.Value.Date).TotalDays + 1
				: 0;

		/// <summary>
		/// Delegates to the entity with the given period or the previous school year's period, and
		/// gives 0 when either date is missing.
		/// </summary>
		[Remote(Fetch = true)]
		public int TageRelevant => Abwesenheit.VonDatum.HasValue && Abwesenheit.BisDatum.HasValue
				? Abwesenheit.GetRelevanteTage(zeitraumRelevanteTage ?? Abwesenheit.Context.BundeslandInfo.GetSchuljahrzeitraum(Abwesenheit.Context.Schule.LaufendesSchuljahr.Value - 1)) : 0;
	}
}
