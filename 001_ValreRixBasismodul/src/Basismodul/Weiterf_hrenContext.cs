/*
 * Moves a school into its next school year, and can undo that step. Weiterführen creates a
 * follow-up movement for each current pupil, teacher and staff movement, writes Schullaufbahn
 * records for pupils, and then raises LaufendesSchuljahr by one. WeiterführenRückgängig deletes
 * the year's movements, Schullaufbahn records and classes, then lowers it by one.
 * GetCanWeiterführenRückgängig checks beforehand that undoing is allowed. The remaining methods
 * pick the Erfolg entries used for non-promotion per Bundesland and throw NotImplementedException
 * for any state other than MV and RLP.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
	public static class WeiterführenContext
	{
		/// <summary>
		/// Pupils listed in nichtVersetzung keep or lower their level and may get a target class.
		/// All other pupils move to the class one Stufe up with the same Parallelkennung or, if
		/// they have no class, to the next Klassenstufe. A pupil whose class or level is already
		/// Klassenstufe.Max gets no follow-up movement.
		/// </summary>
		public static void Weiterführen(this BasisItemContext context, IEnumerable<Klasse> klassen, IEnumerable<SchülerBewegung> schülerBewegungenAktuellDesSchuljahres, IEnumerable<LehrerBewegung> lehrerBewegungenAktuellDesSchuljahres, IEnumerable<VerwaltungsmitarbeiterBewegung> verwaltungsmitarbeiterBewegungenAktuellDesSchuljahres, NichtVersetzung nichtVersetzung)
		{
			// ToArray takes a snapshot before the loop, so movements created inside the loop do
			// not change what is being enumerated.
			foreach (SchülerBewegung schuelerBewegung in schülerBewegungenAktuellDesSchuljahres.ToArray())
			{
				Schüler s = schuelerBewegung.Schüler;
				SchülerNichtVersetzung schuelerNichtVersetzung = nichtVersetzung.FindSchülerNichtVersetzung(s);
				if (schuelerNichtVersetzung != null)
				{
					SchülerBewegung schuelerBewegungFolgende = (SchülerBewegung)schuelerBewegung.CreateFolgendeBewegung();
					// The id that counts as herabgestuft depends on the state: "6" under RLP, "1"
					// otherwise, the same ids GetNichtVersetzungsartHerabgestuft returns. A null
					// Nichtversetzungsart makes both flags false.
					bool herabgestuft = schuelerNichtVersetzung.NichtVersetzungsart?.Id == (context.Bundesland == Bundesland.RLP ? "6" : "1");
					bool wiederholend = schuelerNichtVersetzung.NichtVersetzungsart?.Id == "2";

					Schullaufbahn currentSchullaufbahn = context.Create<Schullaufbahn>();
					currentSchullaufbahn.Schüler = s;
					currentSchullaufbahn.Schuljahr = schuelerBewegungFolgende.Schuljahr;
					schuelerBewegungFolgende.NichtVersetzt = schuelerNichtVersetzung.NichtVersetzungsart;

					// Max over nullable ints skips nulls and yields null for an empty list. The
					// record just created still has no year, so it does not affect the result.
					// Example: recorded years 1, 2 and 3 give 4 normally, 3 when repeating, and 1
					// when no year is recorded.
					int? maxSBJ = s.Schullaufbahns.Max(l => l.Schulbesuchsjahr);
					if (maxSBJ.HasValue && !wiederholend)
					{
						currentSchullaufbahn.Schulbesuchsjahr = maxSBJ + 1;
					}
					else if (maxSBJ.HasValue && wiederholend)
					{
						currentSchullaufbahn.Schulbesuchsjahr = maxSBJ;
					}
					else
					{
						currentSchullaufbahn.Schulbesuchsjahr = 1;
					}

					// With a target class, the follow-up movement takes that class. The
					// Schullaufbahn level is one above the movement's Klassenstufe when
					// downgraded; otherwise it takes the class's own Stufe and Parallelkennung.
					if (schuelerNichtVersetzung.TargetKlasse != null)
					{
						schuelerBewegungFolgende.Klasse = schuelerNichtVersetzung.TargetKlasse;
						if (herabgestuft)
						{
							currentSchullaufbahn.Klassenstufe = schuelerBewegungFolgende.Klassenstufe + 1;
						}
						else
						{
							currentSchullaufbahn.Klassenstufe = schuelerBewegungFolgende.Klasse.Stufe;
							currentSchullaufbahn.Parallelkennung = schuelerBewegungFolgende.Klasse.Parallelkennung;
						}
					}
					else
					{
						// Without a target class, the pupil stays at the old Klassenstufe and the
						// record gets no Parallelkennung.
						schuelerBewegungFolgende.Klassenstufe = schuelerBewegung.Klassenstufe;
						if (herabgestuft)
						{
							currentSchullaufbahn.Klassenstufe = schuelerBewegungFolgende.Klassenstufe + 1;
						}
						else
						{
							currentSchullaufbahn.Klassenstufe = schuelerBewegungFolgende.Klassenstufe;
						}
					}


					// A downgrade writes a second Schullaufbahn for the same year and
					// Schulbesuchsjahr, next to the one-level-higher record above. It holds the
					// target class's Stufe and Parallelkennung or, without a target class, the
					// previous Klassenstufe.
					if (herabgestuft)
					{
						Schullaufbahn secondOtherSchullaufbahn = context.Create<Schullaufbahn>();
						secondOtherSchullaufbahn.Schüler = s;
						secondOtherSchullaufbahn.Schuljahr = currentSchullaufbahn.Schuljahr;
						if (schuelerNichtVersetzung.TargetKlasse != null)
						{
							secondOtherSchullaufbahn.Klassenstufe = schuelerNichtVersetzung.TargetKlasse.Stufe;
							secondOtherSchullaufbahn.Parallelkennung = schuelerNichtVersetzung.TargetKlasse.Parallelkennung;
						}
						else
						{
							secondOtherSchullaufbahn.Klassenstufe = schuelerBewegung.Klassenstufe;
						}
						secondOtherSchullaufbahn.Schulbesuchsjahr = currentSchullaufbahn.Schulbesuchsjahr;
					}
				}
				else
				{
					Klasse k = schuelerBewegung.Klasse;
					if (k != null)
					{
						if (k.Stufe < Klassenstufe.Max)
						{
							SchülerBewegung neueSchuelerBewegung = (SchülerBewegung)schuelerBewegung.CreateFolgendeBewegung();
							// First throws InvalidOperationException when klassen has no class in
							// the new year with the same Parallelkennung and the next Stufe. Those
							// classes must therefore exist before this method runs.
							Klasse neueKlasse = klassen.First
							(
								firstKlasse =>
									firstKlasse.Schuljahr == neueSchuelerBewegung.Schuljahr
									&& firstKlasse.Parallelkennung == k.Parallelkennung
									&& firstKlasse.Stufe == k.Stufe + 1
							);
							neueSchuelerBewegung.Klasse = neueKlasse;
							// Cleared so that a promoted pupil's new movement records no
							// non-promotion.
							neueSchuelerBewegung.NichtVersetzt = null;

							Schullaufbahn secondSchullaufbahn = context.Create<Schullaufbahn>();
							secondSchullaufbahn.Schüler = s;
							secondSchullaufbahn.Schuljahr = neueSchuelerBewegung.Schuljahr;
							secondSchullaufbahn.Klassenstufe = neueKlasse.Stufe;
							secondSchullaufbahn.Parallelkennung = neueKlasse.Parallelkennung;

							// The new record's year is still unset here, so only earlier records
							// count.
							int? maxSBJ2 = s.Schullaufbahns.Max(l => l.Schulbesuchsjahr);
							if (maxSBJ2.HasValue)
							{
								secondSchullaufbahn.Schulbesuchsjahr = maxSBJ2 + 1;
							}
							else
							{
								secondSchullaufbahn.Schulbesuchsjahr = 1;
							}
							UpdateEintrittHiesigeSchule(neueSchuelerBewegung);
						}
					}
					else if (schuelerBewegung.Klassenstufe != Klassenstufe.Max)
					{
						SchülerBewegung neueSchuelerBewegung = (SchülerBewegung)schuelerBewegung.CreateFolgendeBewegung();
						neueSchuelerBewegung.Klassenstufe = schuelerBewegung.Klassenstufe + 1;
						neueSchuelerBewegung.NichtVersetzt = null;

						Schullaufbahn secondSchullaufbahn = context.Create<Schullaufbahn>();
						secondSchullaufbahn.Schüler = s;
						secondSchullaufbahn.Schuljahr = neueSchuelerBewegung.Schuljahr;
						secondSchullaufbahn.Klassenstufe = neueSchuelerBewegung.Klassenstufe;

						int? maxSBJ = s.Schullaufbahns.Max(l => l.Schulbesuchsjahr);
						if (maxSBJ.HasValue)
						{
							secondSchullaufbahn.Schulbesuchsjahr = maxSBJ + 1;
						}
						else
						{
							secondSchullaufbahn.Schulbesuchsjahr = 1;
						}
						UpdateEintrittHiesigeSchule(neueSchuelerBewegung);
					}
				}
			}

			// Teacher and staff movements are only carried forward, with no records or classes.
			// The lists are copied for the same reason as the pupil array.
			foreach (LehrerBewegung lehrerBewegung in lehrerBewegungenAktuellDesSchuljahres.ToList())
			{
				lehrerBewegung.CreateFolgendeBewegung();
			}

			foreach (VerwaltungsmitarbeiterBewegung verwaltungsmitarbeiterBewegung in verwaltungsmitarbeiterBewegungenAktuellDesSchuljahres.ToList())
			{
				verwaltungsmitarbeiterBewegung.CreateFolgendeBewegung();
			}

			// Raised last, after all follow-up movements exist. WeiterführenRückgängig lowers it
			// again.
			context.Schule.LaufendesSchuljahr++;
		}

		/// <summary>
		/// Sets the entry date to the enrolment date only at Klassenstufe.Eins and only when no
		/// entry date exists, so an existing date is never overwritten.
		/// </summary>
		private static void UpdateEintrittHiesigeSchule(SchülerBewegung bewegung)
		{
			if (bewegung.Klassenstufe == Klassenstufe.Eins)
			{
				if (!bewegung.Schüler.EintrittHiesigeSchule.HasValue)
				{
					bewegung.Schüler.EintrittHiesigeSchule = bewegung.Schüler.DatumEinschulung;
				}
			}
		}

		/// <summary>
		/// Returns true only if no pupil, teacher or staff member has their sole movement in the
		/// running year. Deleting that year's movements then leaves everyone with at least one. The
		/// transaction is used only for reading.
		/// </summary>
		public static bool GetCanWeiterführenRückgängig(this BasisItemContext context)
		{
			using (ItemContextTransaction<BasisItemContext> tx = context.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
			{
				int? laufendesSchuljahr = context.Schule.LaufendesSchuljahr;
				return
					!BasisItemContextTransaction.Query<SchülerBewegung>(tx).Where(bew => bew.Schuljahr == laufendesSchuljahr && bew.Schüler.SchülerBewegungen.Count() == 1).Any()
					&& !BasisItemContextTransaction.Query<LehrerBewegung>(tx).Where(bew => bew.Schuljahr == laufendesSchuljahr && bew.Lehrer.LehrerBewegungen.Count() == 1).Any()
					&& !BasisItemContextTransaction.Query<VerwaltungsmitarbeiterBewegung>(tx).Where(bew => bew.Schuljahr == laufendesSchuljahr && bew.Verwaltungsmitarbeiter.VerwaltungsmitarbeiterBewegungen.Count() == 1).Any();
			}
		}

		/// <summary>
		/// Runs in the caller's transaction. LaufendesSchuljahr must still hold the year being
		/// dropped, because the Schullaufbahn filter reads it and it is lowered only at the end.
		/// </summary>
		public static void WeiterführenRückgängig(this BasisItemContext context, ItemContextTransaction<BasisItemContext> tx)
		{
			foreach (SchülerBewegung bewegung in BasisItemContextTransaction.QuerySchülerBewegungenAlleDesSchuljahres(tx))
			{
				foreach (Schullaufbahn schullaufbahn in from l in bewegung.Schüler.Schullaufbahns where l.Schuljahr == context.Schule.LaufendesSchuljahr select l)
				{
					schullaufbahn.Delete();
				}
				bewegung.Delete();
			}
			foreach (LehrerBewegung bewegung in BasisItemContextTransaction.QueryLehrerBewegungenAlleDesSchuljahres(tx))
			{
				bewegung.Delete();
			}
			foreach (VerwaltungsmitarbeiterBewegung bewegung in BasisItemContextTransaction.QueryVerwaltungsmitarbeiterBewegungenAlleDesSchuljahres(tx))
			{
				bewegung.Delete();
			}

			// Classes are deleted after the movements, which can reference a Klasse.
			foreach (Klasse k in BasisItemContextTransaction.QueryKlassenDesSchuljahres(tx))
			{
				k.Delete();
			}
			context.Schule.LaufendesSchuljahr--;
		}

		/// <summary>
		/// Under MV every Erfolg entry qualifies, except that id "2" is offered only up to
		/// Klassenstufe.Zwei. Under RLP only ids "5" and "6" remain. The list is copied first, so
		/// RemoveAll does not touch the master data entries.
		/// </summary>
		public static IEnumerable<StammdatenEintrag> GetNichtVersetzungsartCandidates(this BasisItemContext context, Klassenstufe klassenstufe)
		{
			switch (context.Bundesland)
			{
				case Bundesland.MV:
					return context.Stammdaten["Erfolg"].Einträge.Where(e => e.Id != "2" || (klassenstufe <= Klassenstufe.Zwei));
				case Bundesland.RLP:
					List<StammdatenEintrag> candidates = new List<StammdatenEintrag>(context.Stammdaten["Erfolg"].Einträge);
					candidates.RemoveAll(eintrag => eintrag.Id != "5" && eintrag.Id != "6");
					return candidates;
				default:
					throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Returns null when the state's entry is missing from the Erfolg data.
		/// </summary>
		public static StammdatenEintrag GetNichtVersetzungsartNichtVersetzt(this BasisItemContext context)
		{
			switch (context.Bundesland)
			{
				case Bundesland.MV:
					return context.Stammdaten["Erfolg"].Einträge.FirstOrDefault(eintrag => eintrag.Id == "0");
				case Bundesland.RLP:
					return context.Stammdaten["Erfolg"].Einträge.FirstOrDefault(eintrag => eintrag.Id == "5");
				default:
					throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Ids "1" for MV and "6" for RLP match the herabgestuft test in Weiterführen.
		/// </summary>
		public static StammdatenEintrag GetNichtVersetzungsartHerabgestuft(this BasisItemContext context)
		{
			switch (context.Bundesland)
			{
				case Bundesland.MV:
					return context.Stammdaten["Erfolg"].Einträge.FirstOrDefault(eintrag => eintrag.Id == "1");
				case Bundesland.RLP:
					return context.Stammdaten["Erfolg"].Einträge.FirstOrDefault(eintrag => eintrag.Id == "6");
				default:
					throw new NotImplementedException();
			}
		}
	}
}
