/*
 * Wraps a SchülerBewegung for the view and exposes its class as text and the student as a nested
 * wrapper.
 */
using RenriNex.Bind;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
	public class SchülerBewegungValueViewModel : BasismodulValueViewModel
	{
		private readonly SchülerBewegung bewegung;

		public SchülerBewegungValueViewModel(ViewModel owner, SchülerBewegung bewegung) : base(owner, bewegung)
		{
			this.bewegung = bewegung;
			// Klasse is computed from the source, so a change to the bound source Klasse has to
			// raise its change notification here.
			this.BindAction(() =>
			{
				RaisePropertyChanged(() => Klasse);
			})
			.ToSource(bewegung, x => x.Klasse);
		}

		public SchülerBewegung Bewegung => bewegung;

		public string Klasse => bewegung.Klasse?.ToString();

		[Remote(Fetch = true)]
		public SchülerValueViewModel Schüler => Store.GetConst(() => Schüler, () => new SchülerValueViewModel(this, bewegung.Schüler));
	}
}
