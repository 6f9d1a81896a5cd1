/*
 * Describes the fields a form over SchülerBewegung recipients can offer, grouped into Feldgruppe
 * instances, plus hidden indexed fields, a scope, a filter and its view model type. The Schüler
 * group joins a fixed list with fields generated from the visible members of SchülerBewegung and
 * Schüler whose types are in validTypes, dropping any whose expression the fixed list already
 * covers. Most other groups are fixed lists, several built by CreateErzbRestFelder from a path
 * prefix. CreateScope clears flags on a recipient's Schüler for each person slot that is null,
 * then wraps the recipient in an EmpfängerFormularScope.
 */
using RenriNex.Entities;
using System.Collections.Generic;
using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
	public class SchülerBewegungFormularDefinition : IFormularDefinition
	{
		public const string Name = "SchülerBewegung";
		/// <summary>
		/// The explicit implementation returns the same constant, so the name is reachable both
		/// statically and through the interface.
		/// </summary>
		string IFormularDefinition.Name => Name;
		public string Ordner => "Schüler";
		public IEnumerable<Feldgruppe> CreateFeldgruppen(BasisItemContext context)
		{
			#region Special Schülerfelder
			// These fields lead the Schüler group, and their expressions also act as the exclusion
			// list for generated fields, so a path such as Empfänger.Schüler.Name is not offered
			// twice.
			var schülerFelder = new List<Feld>()
			{
				new Feld("Name", "Empfänger.Schüler.Name"),
				new Feld("Vorname", "Empfänger.Schüler.Vorname"),
				new Feld("Geburtsdatum", "Empfänger.Schüler.Geburtsdatum"),
				new Feld("Geburtsort", "Empfänger.Schüler.Geburtsort"),
				new Feld("Klasse", "Empfänger.SchülerBewegung.Klasse"),
				new Feld("Geschlecht", "Empfänger.Schüler.Geschlecht"),
			};
			#endregion
			#region Allgemein
			// Members whose type is not in validTypes are skipped. One member can yield several
			// fields: a StammdatenEintrag gives a Kürzel and a Bezeichnung field, a bool or bool?
			// gives three fields whose paths add AsX or AsNotX and set Type, and any other valid
			// type gives one. For example a bool member X shown as D yields D (ja/nein), D (x) and
			// D (nicht x).
			var schuelerBewegungSelector =
			 from member in context.GetAllSyreRixVisibleMembers(typeof(SchülerBewegung))
			 where validTypes.Contains(member.Type)
			 from result in
				 member.Type == typeof(StammdatenEintrag) ?
					 new[]
					 {
						 new Feld(string.Format("{0} (Kürzel)", member.DisplayName), string.Format("Empfänger.SchülerBewegung.{0}.Kürzel", member.Name)),
						 new Feld(string.Format("{0} (Langtext)", member.DisplayName), string.Format("Empfänger.SchülerBewegung.{0}.Bezeichnung", member.Name)),
					 } :
				 member.Type == typeof(bool?) || member.Type == typeof(bool) ?
					 new[]
					 {
						 new Feld(member.DisplayName + " (ja/nein)", "Empfänger.SchülerBewegung." + member.Name),
						 new Feld(member.DisplayName + " (x)", "Empfänger.SchülerBewegung." + member.Name + "AsX") { Type = "BoolAsX" },
						 new Feld(member.DisplayName + " (nicht x)", "Empfänger.SchülerBewegung." + member.Name + "AsNotX") { Type = "BoolAsNotX" },
					 }
				 :
					 new[]
					 {
						 new Feld(member.DisplayName, string.Format("Empfänger.SchülerBewegung.{0}", member.Name)),
					 }
			 select result;
			#endregion Allgemein
			#region Schüler
			// Schüler members with these names never appear among the generated fields, even when
			// their type is valid.
			var excludedFields = new[]
			{
				#region Excluded
				"ErsteErzbName",
				"ErsteErzbVorname",
				"ErsteErzbStraße",
				"ErsteErzbPLZ",
				"ErsteErzbOrt",
				"Foto",
				"Adresse_StrasseOhneHausnummer",
				"Adresse_Hausnummer",
				#endregion
			};
			// Same expansion as for SchülerBewegung, but the paths start with Empfänger.Schüler
			// and the bool labels read (x bei ja) and (x bei nein).
			var schuelerSelector = from member in context.GetAllSyreRixVisibleMembers(typeof(Schüler))
								   where !excludedFields.Contains(member.Name)
								   where validTypes.Contains(member.Type)
								   from result in member.Type == typeof(StammdatenEintrag) ?
								   new[]
								   {
									   new Feld(string.Format("{0} (Kürzel)", member.DisplayName), string.Format("Empfänger.Schüler.{0}.Kürzel", member.Name)),
									   new Feld(string.Format("{0} (Langtext)", member.DisplayName), string.Format("Empfänger.Schüler.{0}.Bezeichnung", member.Name)),
								   } :
								   member.Type == typeof(bool?) || member.Type == typeof(bool) ?
								   new[]
								   {
									   new Feld(member.DisplayName + " (ja/nein)", "Empfänger.Schüler." + member.Name),
									   new Feld(member.DisplayName + " (x bei ja)", "Empfänger.Schüler." + member.Name + "AsX") { Type = "BoolAsX" },
									   new Feld(member.DisplayName + " (x bei nein)", "Empfänger.Schüler." + member.Name + "AsNotX") { Type = "BoolAsNotX" },
								   } :
								   new[]
								   {
									   new Feld(member.DisplayName, string.Format("Empfänger.Schüler.{0}", member.Name)),
								   }
								   select result;
			#endregion Schüler
			// Union merges both lists, dropping duplicates as Feld equality defines them. The
			// filter then removes any field whose Expression equals one in schülerFelder, and the
			// rest is sorted by DisplayName.
			var meldungSonstigeSelector = schuelerBewegungSelector.Union(schuelerSelector)
				.Where(feld => schülerFelder.All(f => f.Expression != feld.Expression))
				.OrderBy(feld => feld.DisplayName);

			// ToArray enumerates the deferred queries here, so the members are filtered, expanded
			// and sorted at this point.
			var schülerGruppe = new Feldgruppe("Schüler", schülerFelder.ToArray(), meldungSonstigeSelector.ToArray());

			// The groups are returned in this fixed order; several pass an empty first array and
			// list all their fields after it, the same shape the Schüler group uses for its fixed
			// and generated lists.
			return new[]
			{
				new Feldgruppe("Adresse und Anrede", 
					new Feld("Briefkopf", "Context.Schule.Briefkopf", typeof(Picture)),
					new Feld("Fußzeile", "Context.Schule.Fusszeile", typeof(Picture)),
					new Feld("Adressblock", "Empfänger.Adressblock"),
					new Feld("Briefanrede", "Empfänger.Briefanrede")),
				schülerGruppe,
				new Feldgruppe("Adresse",
					new Feld("Straße", "Empfänger.Schüler.AdresseSchüler.Strasse"),
					new Feld("Straße ohne Hausnummer", "Empfänger.Schüler.AdresseSchüler.StrasseOhneHausnummer"),
					new Feld("Hausnummer", "Empfänger.Schüler.AdresseSchüler.Hausnummer"),
					new Feld("PLZ", "Empfänger.Schüler.AdresseSchüler.PLZ"),
					new Feld("Ort", "Empfänger.Schüler.AdresseSchüler.Ort"),
					new Feld("Ortsteil", "Empfänger.Schüler.AdresseSchüler.Ortsteil")),
				new Feldgruppe("Adresse Erz.Ber.",
					new Feld[0],
					new Feld("Straße", "Empfänger.Schüler.AdresseErziehungsberechtigte.Strasse"),
					new Feld("PLZ", "Empfänger.Schüler.AdresseErziehungsberechtigte.PLZ"),
					new Feld("Ort", "Empfänger.Schüler.AdresseErziehungsberechtigte.Ort"),
					new Feld("Ortsteil", "Empfänger.Schüler.AdresseErziehungsberechtigte.Ortsteil")),
				new Feldgruppe("Zahlungspflicht. Person", new Feld[0], CreateErzbRestFelder("Empfänger.Schüler.ZahlungspflichtigePerson")),
				new Feldgruppe("1. Erz.Ber.", new Feld[0], CreateErzbRestFelder("Empfänger.Schüler.ErsteErzbPerson")),
				new Feldgruppe("2. Erz.Ber.", new Feld[0], CreateErzbRestFelder("Empfänger.Schüler.ZweiteErzbPerson")),
				new Feldgruppe("SP1", new Feld[0], CreateErzbRestFelder("Empfänger.Schüler.Mutter", "Empfänger.Schüler.AdresseMutter", "Empfänger.Schüler.TelefonPrivatMutter")),
				new Feldgruppe("SP2", new Feld[0], CreateErzbRestFelder("Empfänger.Schüler.Vater", "Empfänger.Schüler.AdresseVater", "Empfänger.Schüler.TelefonPrivatVater")),
				new Feldgruppe("Sonstige Erz.Ber.", new Feld[0], CreateErzbRestFelder("Empfänger.Schüler.Sonstige", "Empfänger.Schüler.Sonstige.Adresse", "Empfänger.Schüler.Sonstige.Adresse.TelefonPrivat")),
				new Feldgruppe("Arzt", new Feld[0],
				   new Feld("Name", "Empfänger.Schüler.Arzt.Name1"),
				   new Feld("Adresszeile", "Empfänger.Schüler.Arzt.Adresse_Adresszeile"),
				   new Feld("Straße", "Empfänger.Schüler.Arzt.Adresse_Strasse"),
				   new Feld("PLZ", "Empfänger.Schüler.Arzt.Adresse_PLZ"),
				   new Feld("Ort", "Empfänger.Schüler.Arzt.Adresse_Ort"),
				   new Feld("Telefon", "Empfänger.Schüler.Arzt.Adresse_TelefonGeschaeftlich")),
				new Feldgruppe("Schule", new Feld[0],
				   new Feld("Adresszeile", "Context.Schule.Adresse_Adresszeile"),
				   new Feld("E-Mail", "Context.Schule.Adresse_EMail"),
				   new Feld("Internet", "Context.Schule.Adresse_Internet"),
				   new Feld("Fax", "Context.Schule.Adresse_Fax"),
				   new Feld("Telefon", "Context.Schule.Adresse_TelefonGeschaeftlich"),
				   new Feld("Krankenhausname", "Context.Schule.KrankenhausName"),
				   new Feld("Krankenhaustelefon", "Context.Schule.KrankenhausTelefon"),
				   new Feld("LLS SchilID", "Context.Schule.LLS_Schule_ID"),
				   new Feld("Notfallmediziner", "Context.Schule.Notfallmediziner"),
				   new Feld("Schulname", "Context.Schule.Schulname"),
				   new Feld("Schulname2", "Context.Schule.Schulname2"),
				   new Feld("Schulnummer", "Context.Schule.Schulnummer.Bezeichnung"),
				   new Feld("Straße", "Context.Schule.Adresse_Strasse"),
				   new Feld("PLZ", "Context.Schule.Adresse_PLZ"),
				   new Feld("Ort", "Context.Schule.Adresse_Ort"),
				   new Feld("Schulleitung", "Context.Schule.Rektor"),
				   new Feld("Schulleitung VN", "Context.Schule.Rektor.VornameName"),
				   new Feld("Stellvertretung", "Context.Schule.Konrektor"),
				   new Feld("Stellvertretung VN", "Context.Schule.Konrektor.VornameName"),
				   new Feld("Laufendes Schuljahr", "Context.Schule.LaufendesSchuljahr"),
				   new Feld("Laufendes Schuljahr + 1", "Context.Schule.LaufendesSchuljahrPlus1"),
				   new Feld("Laufendes Schuljahr (voll)", "Context.Schule.Schuljahr"),
				   new Feld("Laufendes Schuljahr + 1 (voll)", "Context.Schule.SchuljahrPlus1")),
				new Feldgruppe("Allgemein",
					new Feld("Schulname", "Context.Schule.Schulname"),
					new Feld("Klassenlehrername", "Empfänger.SchülerBewegung.Klasse.Klassenlehrer.Name"),
					new Feld("Klassenlehrervorname", "Empfänger.SchülerBewegung.Klasse.Klassenlehrer.Vorname"),
					new Feld("Datum", "System.Heute")),
			};
		}

		/// <summary>
		/// Derives the address and private phone paths from the person prefix, e.g.
		/// Empfänger.Schüler.ErsteErzbPerson gives Empfänger.Schüler.ErsteErzbPerson.Adresse and
		/// Empfänger.Schüler.ErsteErzbPerson.Adresse.TelefonPrivat.
		/// </summary>
		Feld[] CreateErzbRestFelder(string expressionPrefix)
		{
			return CreateErzbRestFelder(expressionPrefix, string.Format("{0}.Adresse", expressionPrefix), string.Format("{0}.Adresse.TelefonPrivat", expressionPrefix));
		}

		/// <summary>
		/// Name, Vorname and Geschlecht hang off expressionPrefix, and street, PLZ, Ort and
		/// Ortsteil off adressePrefix; telPrefix is used as the Telefon path as is, while the
		/// mobile, office and e-mail paths are built from expressionPrefix plus .Adresse whatever
		/// adressePrefix is. nameof keeps property names in step with ErzbPerson and Adresse.
		/// </summary>
		Feld[] CreateErzbRestFelder(string expressionPrefix, string adressePrefix, string telPrefix)
		{
			return new List<Feld>()
			{
				new Feld("Name", string.Format("{0}.{1}", expressionPrefix, nameof(ErzbPerson.Name))),
				new Feld("Vorname", string.Format("{0}.{1}", expressionPrefix, nameof(ErzbPerson.Vorname))),
				new Feld("Geschlecht", string.Format("{0}.{1}", expressionPrefix, nameof(ErzbPerson.Geschlecht))),
				new Feld("Straße", string.Format("{0}.{1}", adressePrefix, nameof(Adresse.Strasse))),
				new Feld("PLZ", string.Format("{0}.{1}", adressePrefix, nameof(Adresse.PLZ))),
				new Feld("Ort", string.Format("{0}.{1}", adressePrefix, nameof(Adresse.Ort))),
				new Feld("Ortsteil", string.Format("{0}.{1}", adressePrefix, nameof(Adresse.Ortsteil))),
				new Feld("Telefon", telPrefix),
				new Feld("Telefon mobil", string.Format("{0}.{1}", expressionPrefix, "Adresse.Mobiltelefon")),
				new Feld("Telefon Büro", string.Format("{0}.{1}", expressionPrefix, "Adresse.TelefonGeschaeftlich")),
				new Feld("E-Mail", string.Format("{0}.{1}", expressionPrefix, "Adresse.EMail")),
			}.ToArray();
		}

		public IEnumerable<Feld> CreateHiddenFelder()
		{
			var fields = new List<Feld>();
			// Eight Schullaufbahns slots and five BisherigeSchulen slots, indexed from 0, give 24
			// and 15 fields, 39 in all; labels repeat per slot, so only the expressions tell the
			// slots apart.
			for (var i = 0; i < 8; i++)
			{
				fields.Add(new Feld("Schuljahr", string.Format("Empfänger.Schüler.Schullaufbahns[{0}].SchuljahrVoll", i)));
				fields.Add(new Feld("Klasse", string.Format("Empfänger.Schüler.Schullaufbahns[{0}].Klassenbezeichnung", i)));
				fields.Add(new Feld("SBJ", string.Format("Empfänger.Schüler.Schullaufbahns[{0}].Schulbesuchsjahr", i)));
			}
			for (var i = 0; i < 5; i++)
			{
				fields.Add(new Feld("Schule", string.Format("Empfänger.Schüler.BisherigeSchulen[{0}].Schule", i)));
				fields.Add(new Feld("Von", string.Format("Empfänger.Schüler.BisherigeSchulen[{0}].Von", i)));
				fields.Add(new Feld("Bis", string.Format("Empfänger.Schüler.BisherigeSchulen[{0}].Bis", i)));
			}
			return fields;
		}

		public IFormularScope CreateScope(object empfänger, BasisItemContext context)
		{
			// Only IErzbEmpfänger recipients are adjusted; any other recipient is wrapped
			// unchanged.
			if (empfänger is IErzbEmpfänger erzbEmpfänger)
			{
				// For each of Mutter, Vater and Sonstige that is null, its four flags are set to
				// false on the Schüler object itself before the scope is created, and nothing here
				// restores them afterwards.
				if (erzbEmpfänger.Schüler.Mutter is null)
				{
					erzbEmpfänger.Schüler.IsMutterAnschreiben = false;
					erzbEmpfänger.Schüler.IsMutterErziehungsberechtigt = false;
					erzbEmpfänger.Schüler.IsMutterZahlungspflichtig = false;
					erzbEmpfänger.Schüler.HatMutterAufenthaltsbestimmungsrecht = false;
				}
				if (erzbEmpfänger.Schüler.Vater is null)
				{
					erzbEmpfänger.Schüler.IsVaterAnschreiben = false;
					erzbEmpfänger.Schüler.IsVaterErziehungsberechtigt = false;
					erzbEmpfänger.Schüler.IsVaterZahlungspflichtig = false;
					erzbEmpfänger.Schüler.HatVaterAufenthaltsbestimmungsrecht = false;
				}
				if (erzbEmpfänger.Schüler.Sonstige is null)
				{
					erzbEmpfänger.Schüler.IsSonstigeAnschreiben = false;
					erzbEmpfänger.Schüler.IsSonstigeErziehungsberechtigt = false;
					erzbEmpfänger.Schüler.IsSonstigeZahlungspflichtig = false;
					erzbEmpfänger.Schüler.HatSonstigeAufenthaltsbestimmungsrecht = false;
				}
			}
			return new EmpfängerFormularScope(empfänger, context);
		}

		/// <summary>
		/// Each call builds a new filter from the given context and args; FilterViewModelType names
		/// the view model paired with it.
		/// </summary>
		public FormularFilter CreateFilter(BasisItemContext context, FormularEditorWorkflowArgs args)
		{
			return new FormularSchülerBewegungFilter(context, args);
		}

		public System.Type FilterViewModelType => typeof(FormularSchülerBewegungFilterViewModel);

		/// <summary>
		/// Member types accepted by both generated selectors. Contains compares types exactly, so a
		/// plain int member is skipped while int? is kept, which is why bool is listed next to
		/// bool?.
		/// </summary>
		readonly List<System.Type> validTypes = new List<System.Type>()
		{
			typeof(string),
			typeof(int?),
			typeof(decimal?),
			typeof(bool?),
			typeof(bool),
			typeof(System.DateTime?),
			typeof(Klasse),
			typeof(ErzbGemeinschaft),
			typeof(Arzt),
			typeof(Krankenkasse),
			typeof(Fremdschule),
			typeof(Picture),
			typeof(StammdatenEintrag)
		};

		public bool CanAnhang => true;
	}
}
