/*
 * Editable view model for a Schüler. The related persons, institution lookups and school lists are
 * not built in the constructor but by factory lambdas handed to Store.GetConst together with the
 * property they belong to. Only the Id label is created eagerly.
 */
#pragma warning disable 108 // [cil-ignore]
using System.Linq.Expressions;
using RenriNex.ViewModels;
using RenriNex.ValreRix.Platform;
using RenriNex.ValreRix;
using RenriNex.Entities;
using System.Windows;

namespace RenriNex.ValreRix.Basismodul
{
	[global::RenriNex.ViewModels.ModelType(typeof(Schüler))]
	public class SchuelerViewModel : PersonViewModel
	{
		readonly Schüler schüler;
		readonly LabelModel id;

		public SchuelerViewModel(ViewModel owner, Schüler schüler)
			: base(owner, schüler)
		{
			this.schüler = schüler;

			this.id = new LabelModel(this);
			// The label is filled from schüler.Id once here, and nothing in this class updates it
			// later.
			this.id.Value = schüler.Id;
		}
		
		public ErzbPersonLookupModel Mutter {
			get {
				// The selectors pick the parent reference and its four flags:
				// Erziehungsberechtigt, Anschreiben, Aufenthaltsbestimmungsrecht and
				// Zahlungspflichtig. Vater uses the same set for its side, and only Sonstige
				// leaves the Geschlecht field visible.
				return Store.GetConst(() => Mutter,
					() => new ErzbPersonLookupModel(this, schüler, x => x.Mutter, x => x.IsMutterErziehungsberechtigt, x => x.IsMutterAnschreiben, x => x.HatMutterAufenthaltsbestimmungsrecht, x => x.IsMutterZahlungspflichtig, isGeschlechtHidden: true));
			}
		}

		public ErzbPersonLookupModel Vater {
			get {
				return Store.GetConst(() => Vater,
					() => new ErzbPersonLookupModel(this, schüler, x => x.Vater, x => x.IsVaterErziehungsberechtigt, x => x.IsVaterAnschreiben, x => x.HatVaterAufenthaltsbestimmungsrecht, x => x.IsVaterZahlungspflichtig, isGeschlechtHidden: true));
			}
		}

		public ErzbPersonLookupModel Sonstige {
			get {
				return Store.GetConst(() => Sonstige,
					() => new ErzbPersonLookupModel(this, schüler, x => x.Sonstige, x => x.IsSonstigeErziehungsberechtigt, x => x.IsSonstigeAnschreiben, x => x.HatSonstigeAufenthaltsbestimmungsrecht, x => x.IsSonstigeZahlungspflichtig, isGeschlechtHidden: false));
			}
		}
		
		public LookupBoxModel Krankenkasse {
			get {
				// Only the LookupBoxModel for Name1 is returned, so callers get the single box
				// bound to the linked Krankenkasse's Name1 rather than the whole ItemLookupModel.
				// Arzt and WeiterfuehrendeSchule repeat this with their own entity types.
				return Store.GetConst(() => Krankenkasse,
					() => new ItemLookupModel<Schüler, Krankenkasse>(this, schüler, x => x.Krankenkasse, x => x.Name1).LookupBoxes[x => x.Name1]);
			}
		}
		
		public LookupBoxModel Arzt {
			get {
				return Store.GetConst(() => Arzt,
					() => new ItemLookupModel<Schüler, Arzt>(this, schüler, x => x.Arzt, x => x.Name1).LookupBoxes[x => x.Name1]);
			}
		}

		public LookupBoxModel WeiterfuehrendeSchule {
			get {
				return Store.GetConst(() => WeiterfuehrendeSchule,
					() => new ItemLookupModel<Schüler, Fremdschule>(this, schüler, x => x.WeiterfuehrendeSchule, x => x.Name1).LookupBoxes[x => x.Name1]);
			}
		}

		public ViewModelCollection BisherigeSchulen {
			get
			{
				return Store.GetConst<ViewModelCollection>(() => BisherigeSchulen,
					() => new BisherigeSchulenViewModel(this, schüler.BisherigeSchulen), null, true);
			}
		}

		public SchullaufbahnsViewModel Schullaufbahns {
			get
			{
				return Store.GetConst<SchullaufbahnsViewModel>(() => Schullaufbahns,
					() => new SchullaufbahnsViewModel(this, schüler.Schullaufbahns), null, true);
			}
		}
		
		public LabelModel Id
		{
			get
			{
				return id;
			}
		}
	}
}
