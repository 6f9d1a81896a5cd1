/*
 * Builds a tab-separated student export for one school year and a parsed preview of it. LLSContext
 * loads the school year's classes once and derives candidate classes from the chosen source,
 * either the current or the next year. It also holds the selected classes and the student
 * movements to export. Setting Quelle rebuilds the selection, and setting SelectedKlassen clears
 * SchülerBewegungen, so movements must be assigned after both. LLSExport reads that state and
 * writes a header followed by one line per movement, and LLSVorschau parses those lines back into
 * a DataTable.
 */
using System;
using System.Collections.Generic;
using System.IO;

using System.Data;
using GenericParsing;
using RenriNex.Interop.Gender;
using System.Linq;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul {
    public class LLSContext {

		private readonly BasisItemContext context;
		/// <summary>
		/// Snapshot of the current school year's classes, loaded once in the constructor; every
		/// candidate list filters this set.
		/// </summary>
		private readonly IEnumerable<Klasse> klassen;
		private LLSQuelle quelle;
		/// <summary>
		/// Every Schüler, loaded on the first GetLastSchülerId call; later calls reuse this list
		/// without querying again.
		/// </summary>
		private IEnumerable<Schüler> schülersForId;
		private IEnumerable<Klasse> selectedKlassen = new Klasse[0];

		/// <summary>
		/// Always exported, in this order, ahead of any optional column.
		/// </summary>
		public static readonly IEnumerable<string> ColumnRequired = new[] {
			"Schueler_ID",
			"Schule_ID",
			"Schuljahr",
			"Klassenstufe",
			"Klassenkennung",
			"Vorname",
			"Nachname",
			"Geschlecht",
			"Geburtsdatum",
			"Teilnahme_RU"
		};
		/// <summary>
		/// Exported only when also present in SelectedColumns, and then in this order rather than
		/// the order of SelectedColumns.
		/// </summary>
		public static readonly IEnumerable<string> ColumnOptional = new[] {
			"Strasse",
			"PLZ",
			"Wohnort",
			"Abgegangen",
			"Basisteilnahme",
			"Vorname_SB",
			"Nachname_SB",
			"Strasse_SB",
			"PLZ_SB",
			"Wohnort_SB",
			"Telefon_SB",
            "Integration",
            "bezahlt",
            "Foerderberechtigung",
            "Bemerkung",
            "Bemerkung2",
            "Kassenzeichen",
            "Bezahldatum",
            "Schulwechsel",
            "Bemerkung-Schuljahr"
        };


		public LLSContext(BasisItemContext context) {
			this.context = context;
			// The transaction covers only the class query; ToList materialises the result before
			// the transaction is disposed.
			using (ItemContextTransaction<BasisItemContext> tx = context.BeginTransaction(IsolationLevel.ReadCommitted)) {
				this.klassen = BasisItemContextTransaction.QueryKlassenDesSchuljahres(tx).ToList();
			}
			// Must run after klassen is set, because KlasseCandidates reads it.
			InitSelectedKlassen();
		}

		public IEnumerable<string> SelectedColumns { get; set; } = new string[0];

		public LLSQuelle Quelle {
			get { return this.quelle; }
			set {
				// Storing the new source first matters, because InitSelectedKlassen reads it
				// through KlasseCandidates; a new selection in turn clears SchülerBewegungen.
				this.quelle = value;
				InitSelectedKlassen();
			}
		}

		public IEnumerable<Klasse> SelectedKlassen {
			get { return this.selectedKlassen; }
			set {
				this.selectedKlassen = value;
				// Movements chosen for the previous class selection are dropped, so callers must
				// fill them again after changing the selection.
				SchülerBewegungen = new SchülerBewegung[0];

			}
		}

		public IEnumerable<SchülerBewegung> SchülerBewegungen { get; set; } = new SchülerBewegung[0];

		/// <summary>
		/// Distinct relies on LLSKlassenbezeichnung equality, so two movements in level 5 with
		/// suffix a yield a single entry "5a".
		/// </summary>
		public IEnumerable<string> Klassenliste {
			get {
				var exportKlassenbezeichnungen =
				from bew in this.SchülerBewegungen
				let exportKlassenbezeichnung = GetExportKlassenbezeichnung(bew)
				select exportKlassenbezeichnung;

				return exportKlassenbezeichnungen
					.Distinct()
					.Select(kb => kb.ToString())
					.ToList();
			}
		}

		/// <summary>
		/// Runs a complete export on every read, and Vorschau triggers it on each access.
		/// </summary>
		private string[] CsvLines {
			get {
				LLSExport export = new LLSExport(this);
				return export.ExportLLS().ToArray();
			}
		}

		public LLSVorschau Vorschau {
			get { return new LLSVorschau(this.CsvLines); }
		}

		public BasisItemContext Context {
			get { return this.context; }
		}

		public int Anmeldeschuljahr {
			get {
				// Falls back to the current calendar year when the school has no next-year value.
				return this.context.Schule.LaufendesSchuljahrPlus1 ?? DateTime.Now.Year;
			}
		}

		public string AnmeldeschuljahrVoll {
			// For an Anmeldeschuljahr of 2024 this gives "2024/2025".
			get { return String.Format("{0}/{1}", this.Anmeldeschuljahr, this.Anmeldeschuljahr + 1); }
		}

		public IEnumerable<Klasse> KlasseCandidates {
			get {
				// Naechstes keeps applicant classes and levels below Max, Aktuell keeps everything
				// except applicants, and any other source yields no candidates; both lists are
				// ordered by Bezeichnung.
				switch (this.Quelle) {
					case LLSQuelle.Naechstes:
						return
							(from k
							in this.klassen
							where k.Stufe == Klassenstufe.Bewerber || k.Stufe < Klassenstufe.Max
							orderby k.Bezeichnung
							select k).ToArray();
					case LLSQuelle.Aktuell:
						return
						(from k
						in this.klassen
						where k.Stufe != Klassenstufe.Bewerber
						orderby k.Bezeichnung
						select k).ToArray();
					default:
						return new Klasse[0];
				}
			}
		}

		internal LLSKlassenbezeichnung GetExportKlassenbezeichnung(SchülerBewegung bew) {
			// For the next-year source every level moves up by one, so a movement in level 4 with
			// suffix b exports as level 5, suffix b. Without a Klasse, the stored fallback level
			// is used and the suffix is "ka".
			int plus = this.Quelle == LLSQuelle.Naechstes ? 1 : 0;
			return new LLSKlassenbezeichnung((bew.Klasse != null ? bew.Klasse.Stufe + plus : bew.KlassenstufeWennKlasseNull + plus).Wert, bew.Klasse != null ? bew.Klasse.Parallelkennung : "ka");
		}

		private void InitSelectedKlassen() {
			// Classes flagged as not for statistics are excluded; a null flag keeps the class
			// because the test is != true.
			SelectedKlassen = (from klasse
				in this.KlasseCandidates
							   where klasse.IsNichtFürStatistik != true
							   select klasse).ToArray();
		}


		/// <summary>
		/// Returns the next free id in a block of 1000 per year. For 2024 the year becomes 24 and
		/// idBase 24888000, so valid ids run from 24888000 to 24888999. With no id in that range,
		/// idBase itself is returned; otherwise the highest id plus one, so 24888041 gives
		/// 24888042.
		/// </summary>
		public int? GetLastSchülerId(ItemContextTransaction<BasisItemContext> tx) {
			int year = DateTime.Now.Year;
			if (schülersForId == null) {
				schülersForId = BasisItemContextTransaction.Query<Schüler>(tx)
					.ToList();
			}

			// Years after 2000 shrink to two digits; the year 2000 itself stays 2000.
			if (year > 2000) {
				year -= 2000;
			}
			var idBase = year * 1000000 + 888000;
			var max =
				(from s in schülersForId
				 where s.SchülerId - idBase >= 0 && s.SchülerId - idBase <= 999
				 orderby s.SchülerId descending
				 select s).FirstOrDefault();
			if (max == null) {
				return idBase;
			}
			// Once 24888999 (in the 2024 example) is taken, the block is exhausted and an
			// exception is thrown instead of leaving the range.
			if (max.SchülerId - idBase == 999) {
				throw new InvalidOperationException("keine Ids mehr vorhanden");
			}
			return max.SchülerId + 1;
		}

	}

	public class LLSExport {
		private readonly LLSContext llsContext;

		public LLSExport(LLSContext llsContext) {
			this.llsContext = llsContext;
		}

		/// <summary>
		/// Returns the header line plus one line per exportable movement, all tab-separated.
		/// </summary>
		public IEnumerable<string> ExportLLS() {
			var context = this.llsContext.Context;

			// The column list is fixed once, so the header and every data row share the same
			// order.
			IEnumerable<string> columns = LLSContext.ColumnRequired.Concat(LLSContext.ColumnOptional.Where(c => this.llsContext.SelectedColumns.Contains(c)));
			var lines = new List<string>();
			lines.Add(string.Join("\t", columns));
			foreach (var bew in this.llsContext.SchülerBewegungen) {
				var schüler = bew.Schüler;
				// A missing gender aborts the whole export rather than skipping the student.
				if (schüler.Geschlecht == null) {
					throw new LLSGeschlechtMissingException(String.Format("Für den Schüler {0} ist kein Geschlecht angegeben.", schüler.Vollname));
				}

				string gebdat = String.Empty;
				if (schüler.Geburtsdatum != null) {
					gebdat = schüler.Geburtsdatum.Value.ToShortDateString();
				}

				// Religion ids 1, 2 and 4 map to names; any other id, or no entry, gives "kein".
				string rel = "kein";
				if (bew.TeilnReligion != null) {
					switch (bew.TeilnReligion.Id) {
						case "1":
							rel = "Katholisch";
							break;
						case "2":
							rel = "Evangelisch";
							break;
						case "4":
							rel = "Ethik";
							break;
						default:
							rel = "kein";
							break;
					}
				}

				string sbVorname = String.Empty;
				string sbNachname = String.Empty;
				string sbStrasse = String.Empty;
				string sbPLZ = String.Empty;
				string sbOrt = String.Empty;
                string sbTelefon = String.Empty;
				// The billing contact fills the SB columns from the first match in this order:
				// paying mother, father, other person; then custodial mother, father, other
				// person. With no match, all SB fields stay empty.
				if (schüler.Mutter != null && schüler.IsMutterZahlungspflichtig == true) {
					sbVorname = schüler.Mutter.Vorname;
					sbNachname = schüler.Mutter.Name;
					sbStrasse = schüler.Mutter.Adresse.Strasse;
					sbPLZ = schüler.Mutter.Adresse.PLZ;
					sbOrt = schüler.Mutter.Adresse.Ort;
                    sbTelefon = schüler.Mutter.Telefonnummern;
				} else if (schüler.Vater != null && schüler.IsVaterZahlungspflichtig == true) {
					sbVorname = schüler.Vater.Vorname;
					sbNachname = schüler.Vater.Name;
					sbStrasse = schüler.Vater.Adresse.Strasse;
					sbPLZ = schüler.Vater.Adresse.PLZ;
					sbOrt = schüler.Vater.Adresse.Ort;
                    sbTelefon = schüler.Vater.Telefonnummern;
                } else if (schüler.Sonstige != null && schüler.IsSonstigeZahlungspflichtig == true) {
					sbVorname = schüler.Sonstige.Vorname;
					sbNachname = schüler.Sonstige.Name;
					sbStrasse = schüler.Sonstige.Adresse.Strasse;
					sbPLZ = schüler.Sonstige.Adresse.PLZ;
					sbOrt = schüler.Sonstige.Adresse.Ort;
                    sbTelefon = schüler.Sonstige.Telefonnummern;
                } else if (schüler.Mutter != null && schüler.IsMutterErziehungsberechtigt == true) {
					sbVorname = schüler.Mutter.Vorname;
					sbNachname = schüler.Mutter.Name;
					sbStrasse = schüler.Mutter.Adresse.Strasse;
					sbPLZ = schüler.Mutter.Adresse.PLZ;
					sbOrt = schüler.Mutter.Adresse.Ort;
                    sbTelefon = schüler.Mutter.Telefonnummern;
                } else if (schüler.Vater != null && schüler.IsVaterErziehungsberechtigt == true) {
					sbVorname = schüler.Vater.Vorname;
					sbNachname = schüler.Vater.Name;
					sbStrasse = schüler.Vater.Adresse.Strasse;
					sbPLZ = schüler.Vater.Adresse.PLZ;
					sbOrt = schüler.Vater.Adresse.Ort;
                    sbTelefon = schüler.Vater.Telefonnummern;
                } else if (schüler.Sonstige != null && schüler.IsSonstigeErziehungsberechtigt == true) {
					sbVorname = schüler.Sonstige.Vorname;
					sbNachname = schüler.Sonstige.Name;
					sbStrasse = schüler.Sonstige.Adresse.Strasse;
					sbPLZ = schüler.Sonstige.Adresse.PLZ;
					sbOrt = schüler.Sonstige.Adresse.Ort;
                    sbTelefon = schüler.Sonstige.Telefonnummern;
                }

                string geschlecht = String.Empty;
				if (schüler.Geschlecht != null) {
					if (schüler.Geschlecht.Value == Gender.Male) {
						geschlecht = "männlich";
					} else {
						geschlecht = "weiblich";
					}
				}

				var klassenbezeichnung = this.llsContext.GetExportKlassenbezeichnung(bew);

				// A movement from the year before the running one counts as former. Its row moves
				// to a candidate class one level up, preferring the same suffix and otherwise
				// taking any class of that level. With no such class, the student is not exported.
				var isEhemalig = bew.Schuljahr == context.Schule.LaufendesSchuljahr - 1;
				if (isEhemalig) {
					Klasse klasse = this.llsContext.KlasseCandidates.FirstOrDefault(k => k.Stufe == (bew.Klassenstufe + 1) && k.Parallelkennung == bew.Klasse?.Parallelkennung);
					if (klasse == null) {
						klasse = this.llsContext.KlasseCandidates.FirstOrDefault(k => k.Stufe == (bew.Klassenstufe + 1));
					}

					if (klasse != null) {
						klassenbezeichnung = new LLSKlassenbezeichnung(klasse.Stufe.Wert, klasse.Parallelkennung);
					} else {
						klassenbezeichnung = null;
					}
				}

				// Rows without a class designation are skipped. Each column maps by name to a
				// value, and yes/no flags become j, n, or empty for null, read from the plain
				// field for Aktuell and from the Follow field otherwise. Schuljahr adds one for
				// Naechstes or former rows, so 2023 becomes 2024. Abgegangen is j for leavers and
				// former rows, and an unmatched column name is written as itself.
				if (klassenbezeichnung != null) {
					lines.Add(string.Join("\t",
					from column
					in columns
					select
						column == "Schueler_ID" ? String.Format("{0}", schüler.SchülerId) :
						column == "Schule_ID" ? context.Schule.LLS_Schule_ID :
						column == "Schuljahr" ? ((this.llsContext.Quelle == LLSQuelle.Naechstes || isEhemalig) ? (bew.Schuljahr + 1).Value : bew.Schuljahr.Value).ToString() :
						column == "Klassenstufe" ? klassenbezeichnung.Klassenstufe.ToString() :
						column == "Klassenkennung" ? context.Schule.IsSaarbruecken == true ? klassenbezeichnung.Kennung.Replace(".", "") : klassenbezeichnung.Kennung ?? "" :
						column == "Vorname" ? context.Escape(schüler.Vorname) :
						column == "Nachname" ? context.Escape(schüler.Name) :
						column == "Geschlecht" ? geschlecht :
						column == "Geburtsdatum" ? gebdat :
						column == "Teilnahme_RU" ? rel :
						column == "Strasse" ? schüler.Adresse.Strasse :
						column == "PLZ" ? schüler.Adresse.PLZ :
						column == "Wohnort" ? schüler.Adresse.Ort :
						column == "Abgegangen" ? ((schüler.IsAbgang || isEhemalig) ? "j" : "n") :
						column == "Basisteilnahme" ?
							(this.llsContext.Quelle == LLSQuelle.Aktuell ? bew.LLS_Teilnahme : bew.LLS_TeilnahmeFollow) == null ? string.Empty :
							(this.llsContext.Quelle == LLSQuelle.Aktuell ? bew.LLS_Teilnahme : bew.LLS_TeilnahmeFollow) == false ? "n" :
							"j" :
						column == "Vorname_SB" ? sbVorname :
						column == "Nachname_SB" ? sbNachname :
						column == "Strasse_SB" ? sbStrasse :
						column == "PLZ_SB" ? sbPLZ :
						column == "Wohnort_SB" ? sbOrt :
                        column == "Telefon_SB" ? sbTelefon :
                        column == "Integration" ?
							this.llsContext.Quelle == LLSQuelle.Aktuell ? bew.LLSIntegration == null ? String.Empty :
							bew.LLSIntegration == false ? "n" :
							"j" :
							bew.LLSIntegrationFollow == null ? String.Empty :
							bew.LLSIntegrationFollow == false ? "n" :
							"j" :
						column == "bezahlt" ?
							this.llsContext.Quelle == LLSQuelle.Aktuell ? bew.LLSBezahlt == null ? String.Empty :
							bew.LLSBezahlt == false ? "n" :
							"j" :
							bew.LLSBezahltFollow == null ? String.Empty :
							bew.LLSBezahltFollow == false ? "n" :
							"j" :
						column == "Foerderberechtigung" ?
							this.llsContext.Quelle == LLSQuelle.Aktuell ? bew.LLSFörderberechtigt == null ? String.Empty :
							bew.LLSFörderberechtigt == false ? "n" :
							"j" :
							bew.LLSFörderberechtigtFollow == null ? String.Empty :
							bew.LLSFörderberechtigtFollow == false ? "n" :
							"j" :
						column == "Bemerkung" ? bew.LLSBemerkung :
						column == "Bemerkung2" ? bew.LLSBemerkung2 :
						column == "Loeschverbot" ?
							this.llsContext.Quelle == LLSQuelle.Aktuell ? bew.LLSLöschverbot == null ? String.Empty :
							bew.LLSLöschverbot == false ? "n" :
							"j" :
							bew.LLSLöschverbotFollow == null ? String.Empty :
							bew.LLSLöschverbotFollow == false ? "n" :
							"j" :
						column == "Kassenzeichen" ?
							this.llsContext.Quelle == LLSQuelle.Aktuell ? bew.LLSKassenzeichen : bew.LLSKassenzeichenFollow :
						column == "Bezahldatum" ?
							this.llsContext.Quelle == LLSQuelle.Aktuell ? bew.LLSBezahldatum == null ? String.Empty :
							bew.LLSBezahldatum.Value.ToShortDateString() :
							bew.LLSBezahldatumFollow == null ? String.Empty :
							bew.LLSBezahldatumFollow.Value.ToShortDateString() :
						column == "Schulwechsel" ?
							this.llsContext.Quelle == LLSQuelle.Aktuell ? bew.LLSSchulwechsel == null ? String.Empty :
							bew.LLSSchulwechsel == false ? "n" :
							"j" :
							bew.LLSSchulwechselFollow == null ? String.Empty :
							bew.LLSSchulwechselFollow == false ? "n" :
							"j" :
						column == "Bemerkung-Schuljahr" ?
							this.llsContext.Quelle == LLSQuelle.Aktuell ?
							bew.LLSBemerkungSchuljahr : bew.LLSBemerkungSchuljahrFollow
						: column)
						);
				}
			}
			return lines.ToArray();
		}
	}

	/// <summary>
	/// Class level plus suffix with value equality; a null suffix is stored as empty, so
	/// comparisons and hashing never see null.
	/// </summary>
	public class LLSKlassenbezeichnung {
		private readonly int klassenstufe;
		private readonly string kennung;

		public LLSKlassenbezeichnung(int klassenstufe, string kennung) {
			if (kennung == null) {
				kennung = String.Empty;
			}
			this.klassenstufe = klassenstufe;
			this.kennung = kennung;
		}

		/// <summary>
		/// Reads the first character as the level and the rest as the suffix: "5a" gives 5 and "a",
		/// and "7" gives 7 with an empty suffix. An empty string throws, and a non-digit first
		/// character makes Int32.Parse throw.
		/// </summary>
		public LLSKlassenbezeichnung(string klasse) {
			if (klasse.Length < 1) { throw new ArgumentException("klasse"); }
			this.klassenstufe = Int32.Parse(klasse.Substring(0, 1));
			if (klasse.Length == 1) {
				this.kennung = String.Empty;
				return;
			}
			this.kennung = klasse.Substring(1);
		}

		public string Kennung {
			get { return this.kennung; }
		}

		public int Klassenstufe {
			get { return this.klassenstufe; }
		}

		/// <summary>
		/// For a single-digit level this reverses the string constructor: level 5 with suffix "a"
		/// gives "5a".
		/// </summary>
		public override string ToString() {
			return String.Format("{0}{1}", this.klassenstufe, this.kennung);
		}

		public override bool Equals(object obj) {
			LLSKlassenbezeichnung other = obj as LLSKlassenbezeichnung;
			if (other == null) {
				return false;
			}
			// Equal when both level and suffix match, which Klassenliste relies on for Distinct.
			return this.klassenstufe == other.Klassenstufe && this.kennung == other.Kennung;
		}

		public override int GetHashCode() {
			return this.klassenstufe.GetHashCode() | this.kennung.GetHashCode();
		}
	}

	public class LLSVorschau {

		public LLSVorschau(string[] csvLines) {
			this.CsvLines = csvLines;
		}

		public string[] CsvLines { get; }

		/// <summary>
		/// Joins the lines and parses them tab-delimited with the first line as header and trimmed
		/// values; null lines give an empty table.
		/// </summary>
		public DataTable ReadCsv() {
			if (this.CsvLines == null) {
				return new DataTable();
			}
			GenericParserAdapter parser = new GenericParserAdapter();
			using (TextReader sr = new StringReader(String.Join(Environment.NewLine, this.CsvLines))) {
				parser.SetDataSource(sr);
				parser.TrimResults = true;
				parser.ColumnDelimiter = '\t';
				parser.FirstRowHasHeader = true;
				parser.MaxBufferSize = 4096;
				return parser.GetDataTable();
			}
		}
	}

	/// <summary>
	/// Thrown by ExportLLS when a student has no gender, which stops the whole export.
	/// </summary>
	public class LLSGeschlechtMissingException : Exception {

		public LLSGeschlechtMissingException(string message) : base(message) {
		}
	}
}
