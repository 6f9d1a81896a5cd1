/*
 * Defines the form named "LLSAnmeldung", kept in folder "LLS". CreateFeldgruppen lists the grouped
 * fields an editor can see, and CreateHiddenFelder lists further fields. Each field pairs a label
 * with a dotted path. The first segments of these paths (Empfänger, Schule, System, LLS, Context)
 * match the property names of the scope that CreateScope builds for one recipient. The Schule
 * segment goes through LLSAnmeldeformularSchuleValueViewModel, which adds the rental fee as a
 * currency-formatted string that refreshes when the school's value changes.
 */
using System;
using System.Collections.Generic;
using RenriNex.Ambassador.ComponentModel;
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.Queries;
using RenriNex.ViewModels;
using RenriNex.Bind;

namespace RenriNex.ValreRix.Basismodul
{
	public class LLSAnmeldeformularDefinition : IFormularDefinition
	{
		public const string Name = "LLSAnmeldung";

		/// <summary>
		/// Explicit interface implementation, so the interface property and the public constant
		/// always give the same value.
		/// </summary>
		string IFormularDefinition.Name { get { return Name; } }
		public string Ordner { get { return "LLS"; } }
		public IEnumerable<object> FetchEmpfängers(BasisItemContext context, IEnumerable<RenriNex.Entities.ItemReference> references)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// A new array of five groups is built on every call. Some fields give a value type
		/// (string, DateTime?, Picture) and the rest pass only label and path.
		/// Schule.LLSLeihentgelt resolves to the formatted string property of the school view
		/// model, not to the raw entity value.
		/// </summary>
		public IEnumerable<Feldgruppe> CreateFeldgruppen(BasisItemContext context)
		{
			return new[] {
				new Feldgruppe("Schüler", new Feld("Name", "Empfänger.Schüler.Name", typeof(string)),
														new Feld("Vorname", "Empfänger.Schüler.Vorname", typeof(string)),
														new Feld("Geburtsdatum", "Empfänger.Schüler.Geburtsdatum", typeof(DateTime?)),
														new Feld("Telefonnummern", "Empfänger.Schüler.Telefonnummern", typeof(string)),
														new Feld("Klassenstufe + 1", "Empfänger.KlassenstufePlus1AsString", typeof(string))
														),
				new Feldgruppe("Erste Erzieh.", new Feld("Name", "Empfänger.Schüler.ErsteErzbPerson.Name", typeof(string)),
																new Feld("Vorname", "Empfänger.Schüler.ErsteErzbPerson.Vorname", typeof(string)),
																new Feld("Straße", "Empfänger.Schüler.ErsteErzbPerson.Adresse.Strasse", typeof(string)),
																new Feld("PLZ", "Empfänger.Schüler.ErsteErzbPerson.Adresse.PLZ", typeof(string)),
																new Feld("Ort", "Empfänger.Schüler.ErsteErzbPerson.Adresse.Ort", typeof(string))
																),
				new Feldgruppe("Zweite Erzieh.", new Feld("Name", "Empfänger.Schüler.ZweiteErzbPerson.Name", typeof(string)),
																new Feld("Vorname", "Empfänger.Schüler.ZweiteErzbPerson.Vorname", typeof(string)),
																new Feld("Straße", "Empfänger.Schüler.ZweiteErzbPerson.Adresse.Strasse", typeof(string)),
																new Feld("PLZ", "Empfänger.Schüler.ZweiteErzbPerson.Adresse.PLZ", typeof(string)),
																new Feld("Ort", "Empfänger.Schüler.ZweiteErzbPerson.Adresse.Ort", typeof(string))
																),
				new Feldgruppe("Schule", new Feld("Briefkopf", "Schule.Briefkopf", typeof(Picture)),
													new Feld("Fußzeile", "Schule.Fusszeile", typeof(Picture)),
													new Feld("Schulname", "Schule.Schulname"),
													new Feld("Schulname2", "Schule.Schulname2"),
													new Feld("Adresszeile", "Schule.Adresse.Adresszeile"),
													new Feld("Straße", "Schule.Adresse.Strasse"),
													new Feld("PLZ", "Schule.Adresse.PLZ"),
													new Feld("Ort", "Schule.Adresse.Ort"),
													new Feld("Schulleitung", "Schule.Rektor"),
													new Feld("Stellvertretung", "Schule.Konrektor"),
													new Feld("E-Mail", "Schule.Adresse.EMail"),
													new Feld("Internet", "Schule.Adresse.Internet"),
													new Feld("Fax", "Schule.Adresse.Fax"),
													new Feld("Telefon", "Schule.Adresse.TelefonGeschaeftlich"),
													new Feld("Leihentgelt", "Schule.LLSLeihentgelt")
													),
				new Feldgruppe("Allgemein", new Feld("Datum", "System.Heute"),
														new Feld("Anmeldeschuljahr", "LLS.Anmeldeschuljahr"),
														new Feld("Anmeldeschuljahr voll", "LLS.AnmeldeschuljahrVoll")),
			};
		}

		/// <summary>
		/// An iterator, so fresh Feld instances are built each time the sequence is enumerated. The
		/// school paths here go through Context.Schule with underscore member names such as
		/// Adresse_Strasse, while the visible groups use Schule.Adresse.Strasse through the view
		/// model.
		/// </summary>
		public IEnumerable<Feld> CreateHiddenFelder()
		{
			yield return new Feld("Briefkopf", "Context.Schule.Briefkopf", typeof(Picture));
			yield return new Feld("Fußzeile", "Context.Schule.Fusszeile", typeof(Picture));
			yield return new Feld("Adressblock", "Empfänger.Adressblock");
			yield return new Feld("Briefanrede", "Empfänger.Briefanrede");
			yield return new Feld("Adresszeile", "Context.Schule.Adresse_Adresszeile");
			yield return new Feld("E-Mail", "Context.Schule.Adresse_EMail");
			yield return new Feld("Internet", "Context.Schule.Adresse_Internet");
			yield return new Feld("Fax", "Context.Schule.Adresse_Fax");
			yield return new Feld("Telefon", "Context.Schule.Adresse_TelefonGeschaeftlich");
			yield return new Feld("Krankenhausname", "Context.Schule.KrankenhausName");
			yield return new Feld("Krankenhaustelefon", "Context.Schule.KrankenhausTelefon");
			yield return new Feld("LLS SchilID", "Context.Schule.LLS_Schule_ID");
			yield return new Feld("Notfallmediziner", "Context.Schule.Notfallmediziner");
			yield return new Feld("Schulname", "Context.Schule.Schulname");
			yield return new Feld("Schulname2", "Context.Schule.Schulname2");
			yield return new Feld("Schulnummer", "Context.Schule.Schulnummer.Bezeichnung");
			yield return new Feld("Straße", "Context.Schule.Adresse_Strasse");
			yield return new Feld("PLZ", "Context.Schule.Adresse_PLZ");
			yield return new Feld("Ort", "Context.Schule.Adresse_Ort");
			yield return new Feld("Schulleitung", "Context.Schule.Rektor");
			yield return new Feld("Schulleitung VN", "Context.Schule.Rektor.VornameName");
			yield return new Feld("Stellvertretung", "Context.Schule.Konrektor");
			yield return new Feld("Stellvertretung VN", "Context.Schule.Konrektor.VornameName");
			yield return new Feld("Laufendes Schuljahr", "Context.Schule.LaufendesSchuljahr");
			yield return new Feld("Laufendes Schuljahr + 1", "Context.Schule.LaufendesSchuljahrPlus1");
			yield return new Feld("Laufendes Schuljahr (voll)", "Context.Schule.Schuljahr");
			yield return new Feld("Laufendes Schuljahr + 1 (voll)", "Context.Schule.SchuljahrPlus1");
		}

		/// <summary>
		/// The school view model gets a null owner. The LLSContext wraps the given context, which
		/// the scope exposes again as Context.
		/// </summary>
		public IFormularScope CreateScope(object empfänger, BasisItemContext context)
		{
			return new LLSAnmeldeformularScope(empfänger, new LLSAnmeldeformularSchuleValueViewModel(null, context.Schule), new LLSContext(context));
		}

		public FormularFilter CreateFilter(BasisItemContext context, FormularEditorWorkflowArgs args)
		{
			throw new NotImplementedException();
		}

		public Type FilterViewModelType {
			get { throw new NotImplementedException(); }
		}

		public bool CanAnhang { get { return false; } }

		/// <summary>
		/// Holds the objects that the field paths start from. All of them are fixed at
		/// construction.
		/// </summary>
		class LLSAnmeldeformularScope : IFormularScope
		{
			readonly SchülerEmpfänger empfänger;
			readonly LLSAnmeldeformularSchuleValueViewModel schule;
			readonly SystemObject system;
			readonly LLSContext lls;
			
			public LLSAnmeldeformularScope(object empfänger, LLSAnmeldeformularSchuleValueViewModel schule, LLSContext lls)
			{
				// A non-null recipient must be a SchülerBewegung, or the cast throws
				// InvalidCastException. A null recipient leaves Empfänger null.
				this.empfänger = empfänger != null ? new SchülerEmpfänger((SchülerBewegung)empfänger) : null;
				this.schule = schule;
				this.lls = lls;
				// Each scope gets its own SystemObject, which the System.Heute path reads.
				system = new SystemObject();
			}
			public LLSContext LLS { get { return lls; } }
			public BasisItemContext Context { get { return lls.Context; } }
			public SystemObject System { get { return system; } }
			public LLSAnmeldeformularSchuleValueViewModel Schule { get { return schule; } }
			public SchülerEmpfänger Empfänger { get { return empfänger; } }
		}
	}

	public class LLSAnmeldeformularSchuleValueViewModel : BasismodulValueViewModel
	{
		readonly Schule schule;

		public LLSAnmeldeformularSchuleValueViewModel(RenriNex.ViewModels.ViewModel owner, Schule schule) : base(owner, schule)
		{
			this.schule = schule;
			// Ties the school's LLSLeihentgelt as the source to an action that raises
			// PropertyChanged for the formatted property below, so bindings to the string update
			// when the fee changes.
			this.BindAction(() => RaisePropertyChanged(() => LLSLeihentgelt))
				.ToSource(schule, x => x.LLSLeihentgelt);
		}

		public string LLSLeihentgelt {
			// "C" formats as currency in the current culture. For example, 12.5 under de-DE gives
			// "12,50 €".
			get { return string.Format("{0:C}", schule.LLSLeihentgelt); }
		}
	}
}
