/*
 * Defines the columns, access rule and filter for a list of student movement records.
 * CreatePrimaryColumns gives a fixed set of class, student, address and SP1/SP2 name columns.
 * CreateRestColumns builds the other selectable columns from the visible members of
 * SchülerBewegung and Schüler, drops those that repeat a primary column, adds hand-written contact
 * columns for related persons and sorts everything by header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenriNex.Ambassador.ViewModels.Server;
using RenriNex.Entities;
using RenriNex.ViewModels;
using RenriNex.Extensions;

namespace RenriNex.ValreRix.Basismodul
{
	public class SchülerBewegungListenlayoutDefinition : IListenlayoutDefinition
	{
		public string Name => "SchülerBewegung";

		/// <summary>
		/// Each path is read from a SchülerBewegung, so student fields go through the Schüler
		/// prefix; only Geburtsdatum gets an explicit type, and the rest pass null.
		/// </summary>
		public IEnumerable<ListenlayoutColumnDefinition> CreatePrimaryColumns()
		{
			return new[]
			{
				CreateColumn("Klasse", path: "Klasse"),
				CreateColumn("Name", path: "Schüler.Name"),
				CreateColumn("Vorname", path: "Schüler.Vorname"),
				CreateColumn("Geschlecht", path: "Schüler.Geschlecht"),
				CreateColumn("Geburtsdatum", path: "Schüler.Geburtsdatum", type: typeof(DateTime?)),
				CreateColumn("Straße", path: "Schüler.AdresseSchüler.Strasse"),
				CreateColumn("PLZ", path: "Schüler.AdresseSchüler.PLZ"),
				CreateColumn("Ort", path: "Schüler.AdresseSchüler.Ort"),
				CreateColumn("Ortsteil", path: "Schüler.AdresseSchüler.Ortsteil"),
				CreateColumn("SP1 Name", path: "Schüler.Mutter.Name"),
				CreateColumn("SP1 Vorname", path: "Schüler.Mutter.Vorname"),
				CreateColumn("SP2 Name", path: "Schüler.Vater.Name"),
				CreateColumn("SP2 Vorname", path: "Schüler.Vater.Vorname")
			};
		}

		public IEnumerable<ListenlayoutColumnDefinition> CreateRestColumns(BasisItemContext context)
		{
			// Names are matched against member.Name for both SchülerBewegung and Schüler members,
			// so an entry here hides a member of that name on either type.
			var excludedFields = new List<string>
			{
				nameof(Schüler.Beruf),
				nameof(Schüler.Titel),
				nameof(Schüler.Familienstand),
				nameof(Schüler.Geburtsname),
				"Adresse_Fax",
				"Adresse_TelefonPrivat",
				"Adresse_Mobiltelefon",
				"Adresse_TelefonGeschaeftlich",
				"Adresse_StrasseOhneHausnummer",
				"Adresse_Hausnummer",
				"Vollname",
				"SchuelerId",
				"Adresse_Adresszeile",
				nameof(Schüler.IsAbgang)
			};
			// A null flag counts as not true, so these obsolete fields stay hidden unless
			// IsSaarbruecken is explicitly true.
			if (context.Schule.IsSaarbruecken != true)
			{
				excludedFields.AddRange(new[]
				{
					nameof(Schüler.LlsVertragsgegenstandObsolete),
					nameof(Schüler.LlsGeschaeftspartnerSbObsolete),
					nameof(Schüler.EwoMerkmalSbObsolete)
				});
			}
			// List.Contains compares types by equality, so a derived type or a nullable form that
			// is not listed here is skipped.
			var standardTypes = new List<Type>
			{
				typeof(string),
				typeof(int),
				typeof(int?),
				typeof(bool),
				typeof(bool?),
				typeof(decimal),
				typeof(decimal?),
				typeof(DateTime),
				typeof(DateTime?),
				typeof(StammdatenEintrag),
				typeof(Arzt),
				typeof(Krankenkasse),
				typeof(Fremdschule),
				typeof(Händigkeit?)
			};

			var bewegungColumns =
				from member in context.GetAllSyreRixVisibleMembers(typeof(SchülerBewegung))
				where !excludedFields.Contains(member.Name)
				where standardTypes.Contains(member.Type)
				select CreateColumn(member.DisplayName, member.Name, member.Type);
			// Student members get the "Schüler." prefix so their paths resolve from the movement
			// record in the same form as the primary column paths.
			var schülerColumns =
				from member in context.GetAllSyreRixVisibleMembers(typeof(Schüler))
				where !excludedFields.Contains(member.Name)
				where standardTypes.Contains(member.Type)
				select CreateColumn(member.DisplayName, $"Schüler.{member.Name}", member.Type);
			// The Where runs only on the reflected columns and Id, and it removes a column only
			// when both its Path and its PropertyName equal those of a primary column.
			// CreatePrimaryColumns is rebuilt for each column tested. The hand-written columns
			// added after it are not checked against the primary set, and the final OrderBy sorts
			// all columns by header text.
			return bewegungColumns.Union(schülerColumns).Union(new[]
			{
				CreateColumn("Id", path: "Schüler.Id") // Die Spalte 'Id' muss definitiv rein
			}).Where(column => CreatePrimaryColumns().All(primaryColumn => primaryColumn.Path != column.Path || primaryColumn.PropertyName != column.PropertyName))
			.Union(new[]
			{
				CreateColumn("Straße ohne Hausnummer", path: "Schüler.AdresseSchüler.StrasseOhneHausnummer"),
				CreateColumn("Hausnummer", path: "Schüler.AdresseSchüler.Hausnummer"),
				CreateColumn("Telefon zu Hause", path: "Schüler.Adresse.TelefonPrivat"),
				CreateColumn("Telefon mobil", path: "Schüler.Adresse.Mobiltelefon"),
				CreateColumn("Bisherige Schulen", path: "Schüler.BisherigeSchulen"),
				CreateColumn("Schullaufbahn", path: "Schüler.Schullaufbahns")
			})
			.Union(GetRestColumnsForAdresse("Schüler.Mutter", "Schüler.Mutter.Adresse", "Schüler.Mutter.Adresse.TelefonPrivat", "Mutter"))
			.Union(GetRestColumnsForAdresse("Schüler.Vater", "Schüler.Vater.Adresse", "Schüler.Vater.Adresse.TelefonPrivat", "Vater"))
			.Union(new[]
			{
				CreateColumn("Sonstige BP Name", path: "Schüler.Sonstige.Name"),
				CreateColumn("Sonstige BP Vorname", path: "Schüler.Sonstige.Vorname")
			})
			.Union(GetRestColumnsForAdresse("Schüler.Sonstige", "Schüler.Sonstige.Adresse", "Schüler.Sonstige.Adresse.TelefonPrivat", "Sonstige BP"))
			.Union(new[]
			{
				CreateColumn("Zahlungspfl. Person Name", path: "Schüler.ZahlungspflichtigePerson.Name"),
				CreateColumn("Zahlungspfl. Person Vorname", path: "Schüler.ZahlungspflichtigePerson.Vorname")
			})
			.Union(GetRestColumnsForAdresse("Schüler.ZahlungspflichtigePerson", "Schüler.ZahlungspflichtigePerson.Adresse", "Schüler.ZahlungspflichtigePerson.Adresse.TelefonPrivat", "Zahlungspfl. Person"))
			.OrderBy(column => column.Header);
		}

		/// <summary>
		/// Builds eight columns for one related person. The address fields hang off fieldAdresse,
		/// mobile phone, office phone and e-mail go through fieldErzbPerson plus "Adresse.", and
		/// Telefon uses fieldTel unchanged.
		/// </summary>
		private IEnumerable<ListenlayoutColumnDefinition> GetRestColumnsForAdresse(string fieldErzbPerson, string fieldAdresse, string fieldTel, string prefix)
		{
			return new[]
			{
				CreatePrefixedColumn(prefix, "Straße", fieldAdresse, "Strasse"),
				CreatePrefixedColumn(prefix, "Ort", fieldAdresse, "Ort"),
				CreatePrefixedColumn(prefix, "Ortsteil", fieldAdresse, "Ortsteil"),
				CreatePrefixedColumn(prefix, "PLZ", fieldAdresse, "PLZ"),
				CreatePrefixedColumn(prefix, "Telefon", fieldTel),
				CreatePrefixedColumn(prefix, "Telefon mobil", fieldErzbPerson, "Adresse.Mobiltelefon"),
				CreatePrefixedColumn(prefix, "Telefon Büro", fieldErzbPerson, "Adresse.TelefonGeschaeftlich"),
				CreatePrefixedColumn(prefix, "E-Mail", fieldErzbPerson, "Adresse.EMail")
			};
		}

		/// <summary>
		/// The header is headerPrefix and header joined by a space. With fieldName the path is
		/// fieldNamePrefix.fieldName, otherwise fieldNamePrefix alone. For example, ("Mutter",
		/// "PLZ", "Schüler.Mutter.Adresse", "PLZ") gives the header "Mutter PLZ" and the path
		/// "Schüler.Mutter.Adresse.PLZ".
		/// </summary>
		private ListenlayoutColumnDefinition CreatePrefixedColumn(string headerPrefix, string header, string fieldNamePrefix, string fieldName = null)
		{
			return CreateColumn($"{headerPrefix} {header}",
				path: $"{(fieldName != null ? $"{fieldNamePrefix}.{fieldName}" : fieldNamePrefix)}");
		}

		private ListenlayoutColumnDefinition CreateColumn(string header, string path, Type type = null)
		{
			return ListenlayoutDefinitionHelper.Create(header, path, type: type);
		}

		public ListenAcl CreateAcl(User user)
		{
			return new SchülerBewegungListenAcl(user);
		}

		/// <summary>
		/// All arguments pass unchanged to the filter; the matching view model type is
		/// FilterViewModelType.
		/// </summary>
		public ListeFilter CreateFilter(ViewModel owner, BasisItemContext context, Listenlayout layout, ListenlayoutWorkflowArgs args)
		{
			return new SchülerBewegungFilter(owner, context, layout, args);
		}

		public Type FilterViewModelType => typeof(SchülerBewegungFilterViewModel);
	}
}
