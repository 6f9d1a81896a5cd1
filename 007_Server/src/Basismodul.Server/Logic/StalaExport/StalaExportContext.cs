/*
 * Loads one school year's teacher and pupil records from the database and turns them into per-sex
 * counts placed at fixed cells of an export workbook that follows a Stala Excel template. The
 * constructor does all database work inside one read-committed transaction. It filters teachers
 * and pupil movements, derives the distinct classes and their LfdNr, and builds one
 * Klasseneinteilung per grade. CreateWorkbook then narrows the loaded movements by the statistics
 * Stichtag and fills Workbook.Sheets with cell/value entries: a cover sheet, two school sheets, a
 * teacher absence sheet and one sheet per class. The template file serves only as a lookup source
 * for names, so the full-argument constructor must run before CreateWorkbook. When the template is
 * not usable, CreateWorkbook leaves the sheet list empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using RenriNex.Ambassador;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
	public class StalaExportContext
	{
		/// <summary>
		/// Read again in CreateWorkbook for the Stichtag, the statistics period and the school
		/// year, so it must be set by the full constructor.
		/// </summary>
		private readonly BasisItemContext context;
        private readonly UserCommandLineOptions options;
        private readonly List<ExportExcelSheet> sheets = new List<ExportExcelSheet>();

		/// <summary>
		/// CreateWorkbook clears and refills this workbook's Sheets list; the school year is copied
		/// onto it in the constructor.
		/// </summary>
		public StalaExportExcelWorkbook Workbook { get; } = new StalaExportExcelWorkbook();

		/// <summary>
		/// Loads nothing: context, InputExcelFile and all the data collections stay null, so
		/// CreateWorkbook has nothing to read from an instance built this way.
		/// </summary>
		public StalaExportContext()
		{

		}

        /// <summary>
        /// Runs every query up front so that CreateWorkbook works only on objects already in
        /// memory. Reading LaufendesSchuljahr.Value throws if the school has no current school year
        /// set.
        /// </summary>
        public StalaExportContext(FileSystemService fileSystemService, BasisItemContext context, UserCommandLineOptions options)
        {
            this.sheets = new List<ExportExcelSheet>();
            this.Workbook = new StalaExportExcelWorkbook();
			this.context = context;
            this.options = options;
            // The template is expected in a "Stala" subfolder of the data directory, under one
            // fixed file name.
            string stalaVerzeichnis = Path.Combine(fileSystemService.DatenDirectory, "Stala");
            this.InputExcelFile = Path.Combine(stalaVerzeichnis, "Schulbogen_Grundschule 2025-26.xlsx");
            this.Workbook.LaufendesSchuljahr = context.Schule.LaufendesSchuljahr.Value;
            // The template counts as available only if the file exists and the current school year
            // equals the single year this check accepts; otherwise CreateWorkbook writes no
            // sheets.
            if (File.Exists(this.InputExcelFile))
            {
                this.IsExcelFileAvailable = context.Schule.LaufendesSchuljahr.Value == 2025;
            }
            else
            {
                this.IsExcelFileAvailable = false;
            }
			using (ItemContextTransaction<BasisItemContext> itemContextTransaction = context.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
			{
				// Teachers are loaded with their movements, and the filter then runs in memory on
				// computed properties. A null IsNichtFürStatistik is kept, because only an
				// explicit true excludes a teacher. A teacher also needs a previous or a current
				// movement.
				this.Lehrers = (from l in itemContextTransaction.Query<Lehrer>().FetchMany((Lehrer l) => l.LehrerBewegungen).ToList<Lehrer>()
				where l.IsNichtFürStatistik != true && l.AktiverStatistikzeitraum.IsLehrerImStatistikzeitraum && (l.PreviousBewegung != null || l.LehrerBewegung != null)
				select l).ToList<Lehrer>();
				// Keeps no result. The query runs only so that the Lehrämter collections are
				// fetched for the teachers loaded above.
				itemContextTransaction.Query<Lehrer>().FetchMany((Lehrer l) => l.Lehrämter).ToList<Lehrer>();
				// Fetches each normal class of the year together with SchülerBewegungenAlle.
				// CreateWorkbook later reads that collection per class for the class sheets.
				itemContextTransaction.QueryKlassenNormalDesSchuljahres().FetchMany((Klasse k) => k.SchülerBewegungenAlle).ToList<Klasse>();
				// The database filter keeps movements that have a class with a grade, or no class
				// but KlassenstufeWennKlasseNull. The in-memory step then drops movements whose
				// class is marked IsNichtFürStatistik == true. Movements without a class are kept.
				this.SchülerBewegungen = (from bew in (from bew in itemContextTransaction.QuerySchülerBewegungenAlleDesSchuljahres().Where((SchülerBewegung bew) => bew.Klasse != null && bew.Klasse.Stufe != null || bew.Klasse == null && bew.KlassenstufeWennKlasseNull != null).Fetch((SchülerBewegung bew) => bew.Schüler).ThenFetch((Schüler s) => s.Adresse)
				.Fetch((SchülerBewegung bew) => bew.Schüler).ThenFetch((Schüler s) => s.FotoBitmap)
				select bew).ToList<SchülerBewegung>()
				where bew.Klasse == null || bew.Klasse.IsNichtFürStatistik != true
				select bew).ToList<SchülerBewegung>();
				// Fetches each pupil's SchülerBewegungen for the current movements; the result is
				// not kept. This and the next query use the same filter, and each fetches a single
				// collection.
				itemContextTransaction.QuerySchülerBewegungenAktuellDesSchuljahres().Where((SchülerBewegung bew) => bew.Klasse != null && bew.Klasse.Stufe != null || bew.Klasse == null && bew.KlassenstufeWennKlasseNull != null).Fetch((SchülerBewegung bew) => bew.Schüler).ThenFetchMany((Schüler s) => s.SchülerBewegungen).ToList<SchülerBewegung>();
				itemContextTransaction.QuerySchülerBewegungenAktuellDesSchuljahres().Where((SchülerBewegung bew) => bew.Klasse != null && bew.Klasse.Stufe != null || bew.Klasse == null && bew.KlassenstufeWennKlasseNull != null).Fetch((SchülerBewegung bew) => bew.Schüler).ThenFetchMany((Schüler s) => s.SchullaufbahnsIntern).ToList<SchülerBewegung>();
				// Distinct non-null classes of the kept movements, in order of first appearance.
				// Pupils without a class add nothing here.
				this.Klassen = (from k in (from bew in this.SchülerBewegungen
				select bew.Klasse).Where((Klasse k) => k != null)
				select k).Distinct<Klasse>().ToList<Klasse>();
				// The cast holds because Klassen was just built with ToList. Each class gets its
				// LfdNr computed against this whole class list.
				using (List<Klasse>.Enumerator enumerator = ((List<Klasse>)this.Klassen).GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						Klasse klasse = enumerator.Current;
						klasse.LfdNr = klasse.CalculateLfdNr(this.Klassen);
					}
				}
				List<Klasseneinteilung> einteilungen = new List<Klasseneinteilung>();
				// Builds one Klasseneinteilung for each grade from 1 to Klassenstufe.Max.Wert and
				// replaces its movements and classes with this context's filtered lists. For
				// example, a movement with Klassenstufe 3 lands only in the i = 3 entry. A grade
				// outside that range appears in none.
				for (int i = 1; i <= Klassenstufe.Max.Wert; i++)
				{
					Klasseneinteilung einteilung = new Klasseneinteilung(context, (Klassenstufe)i, null);
					einteilung.SchülerBewegungen.Override((
                        from bew in this.SchülerBewegungen
					    where bew.Klassenstufe == i
                        select bew).ToList<SchülerBewegung>());
					einteilung.Klassen.Override((
                        from k in this.Klassen
				    where k.Stufe == i
				    select k).ToList<Klasse>());
					einteilungen.Add(einteilung);
				}
				this.Klasseneinteilungen = einteilungen;
			}
        }
        /// <summary>
        /// Full path of the template workbook; CreateWorkbook reads lookup sheets from it.
        /// </summary>
        public string InputExcelFile { get; }

        /// <summary>
        /// Computed once in the constructor; CreateWorkbook checks it to decide whether any sheet
        /// is produced.
        /// </summary>
        public bool IsExcelFileAvailable { get; }

        public string OutputExcelFile { get; set;}

        /// <summary>
        /// Teachers kept by the constructor's statistics filter; their absences feed "Lehrerbogen
        /// II".
        /// </summary>
        public IEnumerable<Lehrer> Lehrers { get; }

        /// <summary>
        /// Filtered movements of the school year, including those without a class. CreateWorkbook
        /// narrows them again by Stichtag.
        /// </summary>
        public IEnumerable<SchülerBewegung> SchülerBewegungen { get; }

        /// <summary>
        /// Distinct classes of SchülerBewegungen. Their runtime type is List&lt;Klasse&gt;, which
        /// the constructor relies on when it casts.
        /// </summary>
        public IEnumerable<Klasse> Klassen { get; }

		public IEnumerable<Klasseneinteilung> Klasseneinteilungen { get; }
        /// <summary>
        /// Rebuilds Workbook.Sheets from the loaded data. Each ExportExcelSheet collects cell/value
        /// pairs, addressed either as "C27" or as a row with a column letter or number. Every count
        /// is split by sex, with female in one cell and male in the neighbouring cell or row.
        /// Pupils of any other Geschlecht value are counted in neither.
        /// </summary>
        public void CreateWorkbook()
        {
            List<ExportExcelSheet> sheets = this.Workbook.Sheets;
            IEnumerable<Lehrer> lehrers = this.Lehrers;
            // Keeps movements with a class. The pupil must leave strictly after the Stichtag and
            // enter on or before it. A leaving date equal to the Stichtag excludes the pupil,
            // while an entry date equal to it includes them. A missing date passes either test.
            List<SchülerBewegung> bewegungen = (from bew in
            (from bew in SchülerBewegungen
            where bew.Klasse != null
            select bew).Where(
                (SchülerBewegung bew) => 
                !bew.Schüler.Abgangsdatum.HasValue || context.BundeslandInfo.GetStatistikStichtag(context.Schule.LaufendesSchuljahr.Value) < bew.Schüler.Abgangsdatum.Value
            )
            select bew)
            .Where(
                (SchülerBewegung bew) => 
                !bew.Schüler.EintrittHiesigeSchule.HasValue || bew.Schüler.EintrittHiesigeSchule.Value <= context.BundeslandInfo.GetStatistikStichtag(context.Schule.LaufendesSchuljahr.Value)
            ).ToList<SchülerBewegung>();
            // Clearing first means a repeated call replaces the sheets instead of appending
            // duplicates.
            sheets.Clear();
            if (this.IsExcelFileAvailable)
            {
                // The template is opened only to read its lookup sheets "HT Schulen", "HT
                // Staatsangehörigkeiten" and "HT Sprachen"; nothing is written back into it.
                XLWorkbook vorlage = new XLWorkbook(this.InputExcelFile);
				// Finds the row whose column X equals the school number's Id (an empty string when
				// the school has no number) and takes column A of it. With no match the name is
				// empty.
				string schulname = (from r in vorlage.Worksheet("HT Schulen").Rows()
                            where r.Cell("X").Value.ToStringSafe() == ((context.Schule.Schulnummer != null) ? context.Schule.Schulnummer.Id : "")
                            select r).FirstOrDefault<IXLRow>()?.Cell("A").Value.ToStringSafe() ?? string.Empty;
				ExportExcelSheet deckblatt = new ExportExcelSheet("Deckblatt");
				deckblatt.Add("A14", schulname);
				sheets.Add(deckblatt);
				ExportExcelSheet schulbogen1 = new ExportExcelSheet("Schulbogen I");
				// For each grade 1–4, the classes are ordered by Parallelkennung and numbered.
				// Only the first 12 are written, to rows 11–22. The column is 3*(grade-1)+5: grade
				// 1 uses columns 5 and 6, and grade 4 uses columns 14 and 15. So the third class
				// of grade 2 goes to row 13, columns 8 and 9.
				for (int klassenstufe = 1; klassenstufe <= 4; klassenstufe++)
				{
					foreach (var klassenGruppe in (from bew in bewegungen
                                                   where bew.Klassenstufe == klassenstufe
                                                   select bew).GroupBy((SchülerBewegung bew) => bew.Klasse).OrderBy(g => g.Key.Parallelkennung).Select((gruppe, index) => new { Gruppe = gruppe, Index = index }))
					{
						if (klassenGruppe.Index < 12)
						{
							int spalte = 3 * (klassenstufe - 1) + 5;
							int zeile = klassenGruppe.Index + 11;
							schulbogen1.Add(zeile, spalte, (
                                from bew in klassenGruppe.Gruppe
                                where bew.Schüler.Geschlecht == Gender.Weiblich
							    select bew).Count().ToString());
							schulbogen1.Add(zeile, spalte + 1, (
                                from bew in klassenGruppe.Gruppe
                                where bew.Schüler.Geschlecht == Gender.Männlich
							    select bew).Count().ToString());
						}
					}
				}
				sheets.Add(schulbogen1);
				ExportExcelSheet schulbogen2 = new ExportExcelSheet("Schulbogen II");
				// Grade-1 pupils, selected by their class's Stufe, are grouped by Einschulung.
				// Four values map to columns D–G, with row 5 for female and row 6 for male. Any
				// other Einschulung value is not written.
				using (IEnumerator<IGrouping<Einschulung, SchülerBewegung>> einschulungen = (from bew in
                                                                                                                    bewegungen
                                                                                                                where bew.Klasse.Stufe == 1
                                                                                                                select bew).GroupBy((SchülerBewegung bew) => bew.Schüler.Einschulung).GetEnumerator())
				{
					while (einschulungen.MoveNext())
					{
						IGrouping<Einschulung, SchülerBewegung> klasse = einschulungen.Current;
						if (klasse.Key == Einschulung.mit_9_Jahren)
						{
							schulbogen2.Add("D5", (from bew in klasse
                                                         where bew.Schüler.Geschlecht == Gender.Weiblich
						                                 select bew).Count().ToString());
							schulbogen2.Add("D6", (from bew in klasse
													 where bew.Schüler.Geschlecht == Gender.Männlich
						                             select bew).Count().ToString());
						}
						if (klasse.Key == Einschulung.mit_8_Jahren)
						{
							schulbogen2.Add("E5", (from bew in klasse
						                                 where bew.Schüler.Geschlecht == Gender.Weiblich
						                                 select bew).Count().ToString());
							schulbogen2.Add("E6", (from bew in klasse
						                                 where bew.Schüler.Geschlecht == Gender.Männlich
						                                 select bew).Count().ToString());
						}
						if (klasse.Key == Einschulung.mit_7_Jahren)
						{
							schulbogen2.Add("F5", (from bew in klasse
						                                 where bew.Schüler.Geschlecht == Gender.Weiblich
						                                 select bew).Count().ToString());
							schulbogen2.Add("F6", (from bew in klasse
						                                 where bew.Schüler.Geschlecht == Gender.Männlich
						                                 select bew).Count().ToString());
						}
						if (klasse.Key == Einschulung.mit_6_Jahren)
						{
							schulbogen2.Add("G5", (from bew in klasse
						                                 where bew.Schüler.Geschlecht == Gender.Weiblich
						                                 select bew).Count().ToString());
							schulbogen2.Add("G6", (from bew in klasse
						                                 where bew.Schüler.Geschlecht == Gender.Männlich
						                                 select bew).Count().ToString());
						}
					}
				}
				sheets.Add(schulbogen2);
				ExportExcelSheet lehrerbogen2 = new ExportExcelSheet("Lehrerbogen II");
				// Groups absences by target column rather than by reason, so reasons "6" and "6.1"
				// merge into one column J group. A missing reason falls to column K. Rows 7 and 8
				// receive the summed relevant days within the statistics period, for female and
				// male teachers.
				using (IEnumerator<IGrouping<string, Abwesenheit>> gruende = (from a in GetVorherigeLehrerAbwesenheiten(lehrers).GroupBy((Abwesenheit a) => MapAbwesenheitsgrundToExcelColumn(a.Grund?.Id))
				select a).GetEnumerator())
				{
					while (gruende.MoveNext())
					{
						IGrouping<string, Abwesenheit> key = gruende.Current;
						lehrerbogen2.Add(7, key.Key, (from a in key
						                          where ((PersonBewegung)a.MitarbeiterBewegung).Person.Geschlecht == Gender.Weiblich
						                          select a).Sum((Abwesenheit a) => a.GetRelevanteTage(context.BundeslandInfo.GetStatistikzeitraum(context.Schule.LaufendesSchuljahr.Value))).ToString());
						lehrerbogen2.Add(8, key.Key, (from a in key
						                          where ((PersonBewegung)a.MitarbeiterBewegung).Person.Geschlecht == Gender.Männlich
						                          select a).Sum((Abwesenheit a) => a.GetRelevanteTage(context.BundeslandInfo.GetStatistikzeitraum(context.Schule.LaufendesSchuljahr.Value))).ToString());
					}
				}
				// GetVorherigeLehrerAbwesenheiten runs once here and returns a list. The
				// IsKurzerkrankung filter is deferred and is evaluated again for each of the two
				// sums below. Short illnesses are also already counted in their reason column
				// above.
				IEnumerable<Abwesenheit> kurzerkrankungen = from a in GetVorherigeLehrerAbwesenheiten(lehrers)
				                                      where a.IsKurzerkrankung
				                                      select a;
				lehrerbogen2.Add("C7", (from a in kurzerkrankungen
				                 where ((PersonBewegung)a.MitarbeiterBewegung).Person.Geschlecht == Gender.Weiblich
				                 select a).Sum((Abwesenheit a) => a.GetRelevanteTage(context.BundeslandInfo.GetStatistikzeitraum(context.Schule.LaufendesSchuljahr.Value))).ToString());
				lehrerbogen2.Add("C8", (from a in kurzerkrankungen
				                 where ((PersonBewegung)a.MitarbeiterBewegung).Person.Geschlecht == Gender.Männlich
				                 select a).Sum((Abwesenheit a) => a.GetRelevanteTage(context.BundeslandInfo.GetStatistikzeitraum(context.Schule.LaufendesSchuljahr.Value))).ToString());
				sheets.Add(lehrerbogen2);
				// One sheet per class in this.Klassen, ordered by Stufe and then Parallelkennung.
				// Classes of any grade get a sheet, not only grades 1–4.
				using (IEnumerator<Klasse> klassen = (from k in this.Klassen
				                        orderby k.Stufe
				                        select k).ThenBy((Klasse k) => k.Parallelkennung).GetEnumerator())
				{
					while (klassen.MoveNext())
					{
						Klasse klasse = klassen.Current;
						ExportExcelSheet klassenbogen = new ExportExcelSheet(klasse.StalaSheetName);
						klassenbogen.Add(14, "I", klasse.Bezeichnung);
						// An empty string is written when the class has no Klassenlehrer.
						klassenbogen.Add(16, "I", klasse.Klassenlehrer?.Vollname ?? string.Empty);
						int sonstigeWeiblich = 0;
						int sonstigeMaennlich = 0;
						// The per-class set draws on the class's own SchülerBewegungenAlle, not on
						// the filtered list. It uses the same leaving rule, but compares the entry
						// date with the end of the statistics period instead of the Stichtag.
						IEnumerable<SchülerBewegung> bewegung = (from bew in
                                                                          (from bew in klasse.SchülerBewegungenAlle
                                                                          where !bew.Schüler.Abgangsdatum.HasValue || context.BundeslandInfo.GetStatistikStichtag(context.Schule.LaufendesSchuljahr.Value) < bew.Schüler.Abgangsdatum.Value
                                                                          select bew).Where(
                                                                              (SchülerBewegung bew) => !bew.Schüler.EintrittHiesigeSchule.HasValue || bew.Schüler.EintrittHiesigeSchule.Value <= context.BundeslandInfo.GetStatistikzeitraum(context.Schule.LaufendesSchuljahr.Value).End)
                                                                          select bew).ToList<SchülerBewegung>();
						// The four named Kürzel go to rows 27, 28, 29 and 31 (C female, D male),
						// and each case jumps to the next group with continue. A null Kürzel is
						// skipped entirely. Only an unlisted Kürzel reaches the code after the
						// switch.
						using (IEnumerator<IGrouping<string, SchülerBewegung>> konfessionen = (from bew in bewegung
						                                                  select bew).GroupBy((SchülerBewegung bew) => bew.Schüler.Konfession?.Kürzel).GetEnumerator())
						{
							while (konfessionen.MoveNext())
							{
								IGrouping<string, SchülerBewegung> key = konfessionen.Current;
								switch (key.Key)
								{
									case "rk":
										klassenbogen.Add("C27", (from bew in key
										                          where bew.Schüler.Geschlecht == Gender.Weiblich
										                          select bew).Count().ToString());
										klassenbogen.Add("D27", (from bew in key
										                          where bew.Schüler.Geschlecht == Gender.Männlich
										                          select bew).Count().ToString());
										continue;
									case "ev":
										klassenbogen.Add("C28", (from bew in key
										                          where bew.Schüler.Geschlecht == Gender.Weiblich
										                          select bew).Count().ToString());
										klassenbogen.Add("D28", (from bew in key
										                          where bew.Schüler.Geschlecht == Gender.Männlich
										                          select bew).Count().ToString());
										continue;
									case "isl":
										klassenbogen.Add("C29", (from bew in key
										                          where bew.Schüler.Geschlecht == Gender.Weiblich
										                          select bew).Count().ToString());
										klassenbogen.Add("D29", (from bew in key
										                          where bew.Schüler.Geschlecht == Gender.Männlich
										                          select bew).Count().ToString());
										continue;
									case "oA":
										klassenbogen.Add("C31", (from bew in key
										                          where bew.Schüler.Geschlecht == Gender.Weiblich
										                          select bew).Count().ToString());
										klassenbogen.Add("D31", (from bew in key
										                          where bew.Schüler.Geschlecht == Gender.Männlich
										                          select bew).Count().ToString());
										continue;
									case null:
										continue;
								}
								// Unlisted confessions add to running totals, and C30/D30 receive
								// the total so far after each such group. For example, groups with
								// 2 and then 3 girls write "2" and then "5".
								sonstigeWeiblich += (from bew in key
								         where bew.Schüler.Geschlecht == Gender.Weiblich
								         select bew).Count<SchülerBewegung>();
								sonstigeMaennlich += (from bew in key
								         where bew.Schüler.Geschlecht == Gender.Männlich
								         select bew).Count<SchülerBewegung>();
								klassenbogen.Add("C30", sonstigeWeiblich.ToString());
								klassenbogen.Add("D30", sonstigeMaennlich.ToString());
							}
						}
						// Birth years are clamped to the range Y-22 to Y-6, where Y is the school
						// year, and the column is 18-(Y-6-year). Born Y-6 gives column 18 and born
						// Y-8 gives column 16. Anything born before Y-22 lands in column 2, so
						// several years can each write a count to that same cell. Rows 37 and 38
						// hold female and male.
						foreach (IGrouping<int, SchülerBewegung> jahrgang in (from bew in bewegung
						                                                      where bew.Schüler.Geburtsdatum.HasValue
						                                                      select bew).GroupBy((SchülerBewegung bew) => bew.Schüler.Geburtsdatum.Value.Year).OrderByDescending(g => g.Key))
						{
							int jahr = jahrgang.Key;
							if (jahr < context.Schule.LaufendesSchuljahr.Value - 22)
							{
								jahr = context.Schule.LaufendesSchuljahr.Value - 22;
							}
							if (jahr > context.Schule.LaufendesSchuljahr.Value - 6)
							{
								jahr = context.Schule.LaufendesSchuljahr.Value - 6;
							}
							int spalte = 18 - (context.Schule.LaufendesSchuljahr.Value - 6 - jahr);
							klassenbogen.Add(37, spalte, (from bew in jahrgang
							                         where bew.Schüler.Geschlecht == Gender.Weiblich
							                         select bew).Count().ToString());
							klassenbogen.Add(38, spalte, (from bew in jahrgang
							                         where bew.Schüler.Geschlecht == Gender.Männlich
							                         select bew).Count().ToString());
						}
						// Same year-to-column mapping as above, limited to pupils with IsAusländer
						// == true, written to rows 45 and 46.
						foreach (IGrouping<int, SchülerBewegung> jahrgang in (from bew in bewegung
						                                                      where bew.Schüler.IsAusländer == true && bew.Schüler.Geburtsdatum.HasValue
						                                                      select bew).GroupBy((SchülerBewegung bew) => bew.Schüler.Geburtsdatum.Value.Year).OrderByDescending(g => g.Key))
						{
							int jahr = jahrgang.Key;
							if (jahr < context.Schule.LaufendesSchuljahr.Value - 22)
							{
								jahr = context.Schule.LaufendesSchuljahr.Value - 22;
							}
							if (jahr > context.Schule.LaufendesSchuljahr.Value - 6)
							{
								jahr = context.Schule.LaufendesSchuljahr.Value - 6;
							}
							int spalte = 18 - (context.Schule.LaufendesSchuljahr.Value - 6 - jahr);
							klassenbogen.Add(45, spalte, (from bew in jahrgang
							                         where bew.Schüler.Geschlecht == Gender.Weiblich
							                         select bew).Count().ToString());
							klassenbogen.Add(46, spalte, (from bew in jahrgang
							                         where bew.Schüler.Geschlecht == Gender.Männlich
							                         select bew).Count().ToString());
						}
						// KA05 Ids "0" to "5" map to rows 53, 54, 56, 58, 59 and 60 (F female, G
						// male). A null or any other Id is not written.
						foreach (IGrouping<string, SchülerBewegung> herkunft in (from bew in bewegung
						                                                  select bew).GroupBy((SchülerBewegung bew) => bew.SchulischeHerkunftKA05?.Id))
						{
							switch (herkunft.Key)
							{
								case "0":
									klassenbogen.Add("F53", (from bew in herkunft
									                         where bew.Schüler.Geschlecht == Gender.Weiblich
									                         select bew).Count().ToString());
									klassenbogen.Add("G53", (from bew in herkunft
									                         where bew.Schüler.Geschlecht == Gender.Männlich
									                         select bew).Count().ToString());
									break;
								case "1":
									klassenbogen.Add("F54", (from bew in herkunft
									                         where bew.Schüler.Geschlecht == Gender.Weiblich
									                         select bew).Count().ToString());
									klassenbogen.Add("G54", (from bew in herkunft
									                         where bew.Schüler.Geschlecht == Gender.Männlich
									                         select bew).Count().ToString());
									break;
								case "2":
									klassenbogen.Add("F56", (from bew in herkunft
									                         where bew.Schüler.Geschlecht == Gender.Weiblich
									                         select bew).Count().ToString());
									klassenbogen.Add("G56", (from bew in herkunft
									                         where bew.Schüler.Geschlecht == Gender.Männlich
									                         select bew).Count().ToString());
									break;
								case "3":
									klassenbogen.Add("F58", (from bew in herkunft
									                         where bew.Schüler.Geschlecht == Gender.Weiblich
									                         select bew).Count().ToString());
									klassenbogen.Add("G58", (from bew in herkunft
									                         where bew.Schüler.Geschlecht == Gender.Männlich
									                         select bew).Count().ToString());
									break;
								case "4":
									klassenbogen.Add("F59", (from bew in herkunft
									                         where bew.Schüler.Geschlecht == Gender.Weiblich
									                         select bew).Count().ToString());
									klassenbogen.Add("G59", (from bew in herkunft
									                         where bew.Schüler.Geschlecht == Gender.Männlich
									                         select bew).Count().ToString());
									break;
								case "5":
									klassenbogen.Add("F60", (from bew in herkunft
									                         where bew.Schüler.Geschlecht == Gender.Weiblich
									                         select bew).Count().ToString());
									klassenbogen.Add("G60", (from bew in herkunft
									                         where bew.Schüler.Geschlecht == Gender.Männlich
									                         select bew).Count().ToString());
									break;
							}
						}
						// Every nationality except Id "000" gets its own group, and a null
						// nationality forms one group as well. The rows are 68 plus the group
						// index, in order of first appearance. If "HT Staatsangehörigkeiten" has
						// no row with that Id in column B, nothing is written, but the index is
						// still used up, so that row stays blank.
						foreach (var nationalitaet in (from bew in bewegung
						                               where bew.Schüler.Nationalität?.Id != "000"
						                               select bew).GroupBy((SchülerBewegung bew) => bew.Schüler.Nationalität?.Id).Select((gruppe, index) => new { Gruppe = gruppe, Index = index }))
						{
							IXLRow staatZeile = (from r in vorlage.Worksheet("HT Staatsangehörigkeiten").Rows()
							                     where r.Cell("B").Value.ToStringSafe() == nationalitaet.Gruppe.Key
							                     select r).FirstOrDefault<IXLRow>();
							if (staatZeile != null)
							{
								string item = staatZeile.Cell("A").Value.ToStringSafe();
								int zeile = nationalitaet.Index + 68;
								klassenbogen.Add(zeile, "A", item);
								klassenbogen.Add(zeile, "D", (from bew in nationalitaet.Gruppe
								                          where bew.Schüler.Geschlecht == Gender.Weiblich
								                          select bew).Count().ToString());
								klassenbogen.Add(zeile, "E", (from bew in nationalitaet.Gruppe
								                          where bew.Schüler.Geschlecht == Gender.Männlich
								                          select bew).Count().ToString());
							}
						}
						// The mapper returns object, so the key is cast back to string. Only the
						// three labels it produces can occur, and each fills one of rows 97–99.
						foreach (IGrouping<object, SchülerBewegung> pflichtfremdsprache in (from bew in bewegung
						                        where bew.Pflichtfremdsprache != null
						                        select bew).GroupBy((SchülerBewegung bew) => this.MapPflichtFremdspracheToExcel(bew.Pflichtfremdsprache?.Bezeichnung)))
						{
							switch (pflichtfremdsprache.Key as string)
							{
								case "Französisch":
									klassenbogen.Add("B97", (from bew in pflichtfremdsprache
									                          where bew.Schüler.Geschlecht == Gender.Weiblich
									                          select bew).Count().ToString());
									klassenbogen.Add("C97", (from bew in pflichtfremdsprache
									                          where bew.Schüler.Geschlecht == Gender.Männlich
									                          select bew).Count().ToString());
									break;
								case "Englisch":
									klassenbogen.Add("B98", (from bew in pflichtfremdsprache
									                          where bew.Schüler.Geschlecht == Gender.Weiblich
									                          select bew).Count().ToString());
									klassenbogen.Add("C98", (from bew in pflichtfremdsprache
									                          where bew.Schüler.Geschlecht == Gender.Männlich
									                          select bew).Count().ToString());
									break;
								case "Sonstige":
									klassenbogen.Add("B99", (from bew in pflichtfremdsprache
									                          where bew.Schüler.Geschlecht == Gender.Weiblich
									                          select bew).Count().ToString());
									klassenbogen.Add("C99", (from bew in pflichtfremdsprache
									                          where bew.Schüler.Geschlecht == Gender.Männlich
									                          select bew).Count().ToString());
									break;
							}
						}
						// Language Ids are first mapped to codes, so Ids that share a code merge
						// into one group. "0", "8" and any unknown Id all give "12". The row is
						// 105 plus the group index, and it is written only when "HT Sprachen" has
						// the code in column B. The name comes from column A of that row.
						foreach (var freiwilligeSprache in (from bew in bewegung
						                                               where bew.FreiwilligeFremdsprache != null
						                                               select bew).GroupBy((SchülerBewegung bew) => this.MapFremdspracheToKennziffer(bew.FreiwilligeFremdsprache?.Id)).Select((gruppe, index) => new { Gruppe = gruppe, Index = index }))
						{
							IXLRow spracheZeile = (from r in vorlage.Worksheet("HT Sprachen").Rows()
							                      where r.Cell("B").Value.ToStringSafe() == freiwilligeSprache.Gruppe.Key
							                      select r).FirstOrDefault<IXLRow>();
							if (spracheZeile != null)
							{
								int zeile = 105 + freiwilligeSprache.Index;
								klassenbogen.Add(zeile, "A", spracheZeile.Cell("A").Value.ToStringSafe());
								klassenbogen.Add(zeile, "C", (from bew in freiwilligeSprache.Gruppe
								                          where bew.Schüler.Geschlecht == Gender.Weiblich
								                          select bew).Count().ToString());
								klassenbogen.Add(zeile, "D", (from bew in freiwilligeSprache.Gruppe
								                          where bew.Schüler.Geschlecht == Gender.Männlich
								                          select bew).Count().ToString());
							}
						}
						// Only pupils with IsNichtVersetzt are counted, grouped by KA12 into rows
						// 115–123 (G female, H male). KA12 values not listed in the switch are not
						// written.
						using (IEnumerator<IGrouping<SchulischeHerkunftKA12, SchülerBewegung>> herkuenfteKA12 = (from bew in bewegung
						                                                                select bew).Where((SchülerBewegung bew) => bew.IsNichtVersetzt).GroupBy((SchülerBewegung bew) => bew.SchulischeHerkunftKA12).GetEnumerator())
						{
							while (herkuenfteKA12.MoveNext())
							{
								IGrouping<SchulischeHerkunftKA12, SchülerBewegung> gruppe = herkuenfteKA12.Current;
								switch (gruppe.Key)
								{
									case SchulischeHerkunftKA12.Besucher_der_Grundschule:
										klassenbogen.Add("G115", (from bew in gruppe
										                          where bew.Schüler.Geschlecht == Gender.Weiblich
										                          select bew).Count().ToString());
										klassenbogen.Add("H115", (from bew in gruppe
										                          where bew.Schüler.Geschlecht == Gender.Männlich
										                          select bew).Count().ToString());
										break;
									case SchulischeHerkunftKA12.Besucher_einer_privaten_Grundschule:
										klassenbogen.Add("G116", (from bew in gruppe
										                          where bew.Schüler.Geschlecht == Gender.Weiblich
										                          select bew).Count().ToString());
										klassenbogen.Add("H116", (from bew in gruppe
										                          where bew.Schüler.Geschlecht == Gender.Männlich
										                          select bew).Count().ToString());
										break;
									case SchulischeHerkunftKA12.Quer_versetzt:
										klassenbogen.Add("G117", (from bew in gruppe
										                          where bew.Schüler.Geschlecht == Gender.Weiblich
										                          select bew).Count().ToString());
										klassenbogen.Add("H117", (from bew in gruppe
										                          where bew.Schüler.Geschlecht == Gender.Männlich
										                          select bew).Count().ToString());
										break;
									case SchulischeHerkunftKA12.Wiederholer:
										klassenbogen.Add("G118", (from bew in gruppe
										                          where bew.Schüler.Geschlecht == Gender.Weiblich
										                          select bew).Count().ToString());
										klassenbogen.Add("H118", (from bew in gruppe
										                          where bew.Schüler.Geschlecht == Gender.Männlich
										                          select bew).Count().ToString());
										break;
									case SchulischeHerkunftKA12.Auslaendische_Grundschule:
										klassenbogen.Add("G119", (from bew in gruppe
										                          where bew.Schüler.Geschlecht == Gender.Weiblich
										                          select bew).Count().ToString());
										klassenbogen.Add("H119", (from bew in gruppe
										                          where bew.Schüler.Geschlecht == Gender.Männlich
										                          select bew).Count().ToString());
										break;
									case SchulischeHerkunftKA12.aus_anderem_Bundesland_zugezogen:
										klassenbogen.Add("G120", (from bew in gruppe
										                          where bew.Schüler.Geschlecht == Gender.Weiblich
										                          select bew).Count().ToString());
										klassenbogen.Add("H120", (from bew in gruppe
										                          where bew.Schüler.Geschlecht == Gender.Männlich
										                          select bew).Count().ToString());
										break;
									case SchulischeHerkunftKA12.Ohne_Grundschulabschluss:
										klassenbogen.Add("G121", (from bew in gruppe
										                          where bew.Schüler.Geschlecht == Gender.Weiblich
										                          select bew).Count().ToString());
										klassenbogen.Add("H121", (from bew in gruppe
										                          where bew.Schüler.Geschlecht == Gender.Männlich
										                          select bew).Count().ToString());
										break;
									case SchulischeHerkunftKA12.Fehlzeiten_im_allgemeinen:
										klassenbogen.Add("G122", (from bew in gruppe
										                          where bew.Schüler.Geschlecht == Gender.Weiblich
										                          select bew).Count().ToString());
										klassenbogen.Add("H122", (from bew in gruppe
										                          where bew.Schüler.Geschlecht == Gender.Männlich
										                          select bew).Count().ToString());
										break;
									case SchulischeHerkunftKA12.ohne_Abschluss_nach_Rueckversetzung:
										klassenbogen.Add("G123", (from bew in gruppe
										                          where bew.Schüler.Geschlecht == Gender.Weiblich
										                          select bew).Count().ToString());
										klassenbogen.Add("H123", (from bew in gruppe
										                          where bew.Schüler.Geschlecht == Gender.Männlich
										                          select bew).Count().ToString());
										break;
								}
							}
						}
						IEnumerable<SchülerBewegung> zurueckgetreten = from bew in bewegung
						                                               where bew.IsFreiwilligZurückgetreten
						                                               select bew;
						klassenbogen.Add("B130", (from bew in zurueckgetreten
						                          where bew.Schüler.Geschlecht == Gender.Weiblich
						                          select bew).Count().ToString());
						klassenbogen.Add("C130", (from bew in zurueckgetreten
						                          where bew.Schüler.Geschlecht == Gender.Männlich
						                          select bew).Count().ToString());
						// Groups by the Gemeinde object itself, so each distinct Gemeinde gets row
						// 141 plus its index, in order of first appearance. Its Kennziffer goes in
						// column A.
						foreach (var gemeinde in (from bew in bewegung
						                          where bew.Schüler.Gemeinde != null
						                          select bew).GroupBy((SchülerBewegung bew) => bew.Schüler.Gemeinde).Select((gruppe, index) => new { Gruppe = gruppe, Index = index }))
						{
							int zeile = gemeinde.Index + 141;
							klassenbogen.Add(zeile, "A", gemeinde.Gruppe.Key.Kennziffer);
							klassenbogen.Add(zeile, "H", (from bew in gemeinde.Gruppe
							                           where bew.Schüler.Geschlecht == Gender.Weiblich
							                           select bew).Count().ToString());
							klassenbogen.Add(zeile, "I", (from bew in gemeinde.Gruppe
							                           where bew.Schüler.Geschlecht == Gender.Männlich
							                           select bew).Count().ToString());
						}
						// The 14 languages fill rows 189 to 202 in list order. For example,
						// "Bosnisch" at position 1 goes to row 190. The list also defines which
						// family languages count as "other" for row 203.
						List<string> sprachen = new List<string>
						{
							"Arabisch",
							"Bosnisch",
							"Griechisch",
							"Italienisch",
							"Kroatisch",
							"Kurdisch",
							"Polnisch",
							"Portugiesisch",
							"Russisch",
							"Serbisch",
							"Spanisch",
							"Syrisch",
							"Türkisch",
							"Ukrainisch"
						};
						using (List<string>.Enumerator sprachenEnumerator = sprachen.GetEnumerator())
						{
							while (sprachenEnumerator.MoveNext())
							{
								string sprache = sprachenEnumerator.Current;
								// The entries are unique, so IndexOf returns the same position as
								// the loop's own order.
								int position = sprachen.IndexOf(sprache);
								klassenbogen.Add(189 + position, "E", (from bew in bewegung
								                          where bew.Schüler.Geschlecht == Gender.Weiblich
								                          where bew.Familiensprache?.Bezeichnung == sprache
								                          select bew).Count().ToString());
								klassenbogen.Add(189 + position, "F", (from bew in bewegung
								                          where bew.Schüler.Geschlecht == Gender.Männlich
								                          where bew.Familiensprache?.Bezeichnung == sprache
								                          select bew).Count().ToString());
							}
						}
						// Row 203 counts pupils whose family language is set, is not in the list
						// and is not "Deutsch". Pupils with no family language are counted nowhere
						// in rows 189–203.
						klassenbogen.Add(203, "E", (from bew in bewegung
						                          where bew.Schüler.Geschlecht == Gender.Weiblich
						                          where bew.Familiensprache != null && !sprachen.Any((string sprache) => bew.Familiensprache.Bezeichnung == sprache) && bew.Familiensprache.Bezeichnung != "Deutsch"
						                          select bew).Count().ToString());
						klassenbogen.Add(203, "F", (from bew in bewegung
						                          where bew.Schüler.Geschlecht == Gender.Männlich
						                          where bew.Familiensprache != null && !sprachen.Any((string sprache) => bew.Familiensprache.Bezeichnung == sprache) && bew.Familiensprache.Bezeichnung != "Deutsch"
						                          select bew).Count().ToString());
						sheets.Add(klassenbogen);
					}
				}
			}
		}

        /// <summary>
        /// Collects, in one flat list, the absences of each teacher's StalaBewegung that fall
        /// within that teacher's own ZeitraumAbwesenheiten. Each teacher can therefore use a
        /// different period. An empty teacher sequence gives an empty list.
        /// </summary>
        private IEnumerable<Abwesenheit> GetVorherigeLehrerAbwesenheiten(IEnumerable<Lehrer> lehrers)
        {
            List<Abwesenheit> list = new List<Abwesenheit>();
            foreach (Lehrer lehrer in lehrers)
            {
                list.AddRange(
                    (from a in lehrer
                    .StalaBewegung
                    .Abwesenheiten
                    where a.IsImZeitraum(lehrer.AktiverStatistikzeitraum.ZeitraumAbwesenheiten)
                    select a)
                    .ToList<Abwesenheit>()
                );
            }
            return list;
        }

        /// <summary>
        /// Turns an absence reason Id into a Lehrerbogen II column letter. "6" and "6.1" share
        /// column J, and null or any unlisted Id goes to K.
        /// </summary>
        private string MapAbwesenheitsgrundToExcelColumn(string stammdatenEintragId)
        {
            switch (stammdatenEintragId)
            {
                case "0":
                    return "B";
                case "1":
                    return "D";
                case "2":
                    return "H";
                case "3":
                    return "E";
                case "4":
                    return "G";
                case "4.1":
                    return "F";
                case "5":
                    return "I";
                case "6":
                    return "J";
                case "6.1":
                    return "J";
                default:
                    return "K";
            }
        }

        /// <summary>
        /// Turns a language Id into the code looked up in column B of "HT Sprachen". "0", "8" and
        /// every unlisted Id, null included, give "12".
        /// </summary>
        private string MapFremdspracheToKennziffer(string stammdatenEintragId)
        {
            switch (stammdatenEintragId)
            {
                case "0":
                    return "12";
                case "1":
                    return "3";
                case "2":
                    return "2";
                case "3":
                    return "6";
                case "4":
                    return "4";
                case "5":
                    return "9";
                case "6":
                    return "8";
                case "7":
                    return "5";
                case "8":
                    return "12";
                case "9":
                    return "1";
                case "10":
                    return "7";
                case "11":
                    return "10";
                case "12":
                    return "11";
                default:
                    return "12";
            }
        }

        /// <summary>
        /// The return type is object, but the value is always one of three strings. Anything other
        /// than the two named languages, null included, becomes "Sonstige".
        /// </summary>
        private object MapPflichtFremdspracheToExcel(string bezeichnung)
        {
            switch (bezeichnung)
            {
                case "Französisch":
                    return "Französisch";
                case "Englisch":
                    return "Englisch";
                default:
                    return "Sonstige";
            }
        }
	}
}
