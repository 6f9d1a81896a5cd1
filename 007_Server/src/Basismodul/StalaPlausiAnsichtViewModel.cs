/*
 * Checks the data needed for the statistics export and returns a flat list of error rows for
 * display, with a header row before each group of errors. Check reads school, class and teacher
 * data from the BasisItemContext and from the StalaExportContext that the surrounding workflow
 * registers. Only schools in NRW are checked; for every other Bundesland the list stays empty.
 * Groups come in a fixed order: school, class divisions, one group per class sorted by name, then
 * teachers. Save writes the BasisItemContext back.
 */
using System.Collections.Generic;
using System.Linq;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
    public class StalaPlausiAnsichtViewModel : PlausiAnsichtViewModel
    {
        public StalaPlausiAnsichtViewModel(ViewModel owner) : base(owner)
        { }

        /// <summary>
        /// Each group's errors go into a local list first. A header and that list are appended only
        /// when the list is not empty, so a group without errors leaves no header behind.
        /// </summary>
        protected override IEnumerable<PlausiFehlerViewModel> Check()
        {
            var context = Resolve<BasisItemContext>();
            List<PlausiFehlerViewModel> fehlerliste = new();

            var statistikcontext = Resolve<StalaExportContext>();

            var lehrerliste = statistikcontext.Lehrers;
            // Movements without a class are dropped here because the per-class grouping below uses
            // the class as its key and reads its Bezeichnung.
            var bewegungsliste = statistikcontext.SchülerBewegungen.Where(bew => bew.Klasse != null).ToList();
            var kes = statistikcontext.Klasseneinteilungen;

            // For any other Bundesland none of the checks below run, and the empty list is
            // returned.
            if (context.Stammdaten.Bundesland == Bundesland.NRW)
            {
                //--- Sammle Schulinfos
                List<PlausiFehlerViewModel> schulfehler = new();
                if (context.Schule.Schulnummer == null)
                {
                    schulfehler.Add(new SchulnummerPlausiFehlerViewModel(this, context.Schule));
                }
                if (context.Schule.FgtsTyp == null)
                {
                    schulfehler.Add(new FgtsTypPlausiFehlerViewModel(this, context.Schule));
                }
                if (schulfehler.Count > 0)
                {
                    fehlerliste.Add(new HeaderPlausiFehlerViewModel(this, "Schule"));
                    fehlerliste.AddRange(schulfehler);
                }

                //--- Sammle Klasseninfos
                List<PlausiFehlerViewModel> klassenfehler = new();
                // Walks class levels from 1 through Klassenstufe.Max.Wert inclusive. With a
                // maximum of 4 that is levels 1, 2, 3 and 4, each adding one error row when its
                // division still has pupils without a class.
                for (int i = 1; i <= Klassenstufe.Max.Wert; i++)
                {
                    // First throws if no Klasseneinteilung exists for a level, so kes must hold an
                    // entry for every level in the range.
                    Klasseneinteilung einteilung = kes.First(ke => ke.Klassenstufe == i);
                    if (einteilung.KlassenloseSchülerBewegungenAktuell.Count > 0)
                    {
                        klassenfehler.Add(new KlasseneinteilungPlausiFehlerViewModel(this, i));
                    }
                }
                if (klassenfehler.Count > 0)
                {
                    fehlerliste.Add(new HeaderPlausiFehlerViewModel(this, "Klasseneinteilung"));
                    fehlerliste.AddRange(klassenfehler);
                }

                //--- Nach Klasse gruppierte Listen
                foreach (var g in
                    bewegungsliste.GroupBy(bew => bew.Klasse)
                    .OrderBy(g => g.Key.Bezeichnung))
                {
                    // Each class gets its own error list and a header titled with its Bezeichnung.
                    // Classes are ordered by that name as a string, so "10a" sorts before "2a".
                    List<PlausiFehlerViewModel> schülerfehler = new();

                    foreach (var bew in g)
                    {
                        var s = bew.Schüler;
                        if (s.Geschlecht == null)
                        {
                            schülerfehler.Add(new GeschlechtPlausiFehlerViewModel(this, s));
                        }
                        // A missing Neuzugangsart is an error only for movements marked as new
                        // admissions.
                        if (bew.IsNeuzugang && s.Neuzugangsart == null)
                        {
                            schülerfehler.Add(new SchulischeHerkunftPlausiFehlerViewModel(this, s));
                        }
                        if (s.Konfession == null)
                        {
                            schülerfehler.Add(new KonfessionPlausiFehlerViewModel(this, s));
                        }
                        if (s.Geburtsdatum == null)
                        {
                            schülerfehler.Add(new GeburtsdatumPlausiFehlerViewModel(this, s));
                        }
                        if (s.Nationalität == null)
                        {
                            schülerfehler.Add(new NationalitätPlausiFehlerViewModel(this, s));
                        }
                        if (s.Gemeinde == null)
                        {
                            schülerfehler.Add(new GemeindePlausiFehlerViewModel(this, s));
                        }
                        // A Gemeinde equal to the Stammdaten value GemeindeSonstige is reported
                        // with the same error type as a missing Gemeinde.
                        if (s.Gemeinde == context.Stammdaten.GemeindeSonstige)
                        {
                            schülerfehler.Add(new GemeindePlausiFehlerViewModel(this, s));
                        }
                    }

                    if (schülerfehler.Count > 0)
                    {
                        fehlerliste.Add(new HeaderPlausiFehlerViewModel(this, $"Klasse {g.Key.Bezeichnung}"));
                        fehlerliste.AddRange(schülerfehler);
                    }
                }

                //--- Lehrerliste
                foreach (var lehrer in lehrerliste)
                {
                    List<PlausiFehlerViewModel> lehrerfehler = new();
                    // Only teachers inside the active statistics period and with a
                    // PreviousBewegung are checked. A header titled "Lehrer" is added per teacher
                    // with errors, so several such teachers produce several identical headers.
                    if (lehrer.AktiverStatistikzeitraum.IsLehrerImStatistikzeitraum)
                    {
                        if (lehrer.PreviousBewegung != null)
                        {
                            MitarbeiterBewegung bewegung = lehrer.PreviousBewegung;
                            // Flags the teacher only when all five weekdays from Monday to Friday
                            // compare equal to false.
                            if (
                                bewegung.AnwesendMo == false &&
                                bewegung.AnwesendDi == false &&
                                bewegung.AnwesendMi == false &&
                                bewegung.AnwesendDo == false &&
                                bewegung.AnwesendFr == false)
                            {
                                lehrerfehler.Add(new AnwesendPlausiFehlerViewModel(this, lehrer));
                            }

                            // The date checks read the absences of StalaBewegung cast to
                            // MitarbeiterBewegung, not those of the PreviousBewegung tested above.
                            // Only absences that IsImZeitraum places within the period's
                            // ZeitraumAbwesenheiten are included.
                            var abwZeitraumList =
                                from a in ((MitarbeiterBewegung)lehrer.StalaBewegung).Abwesenheiten
                                where a.IsImZeitraum(lehrer.AktiverStatistikzeitraum.ZeitraumAbwesenheiten)
                                select a;
                            foreach (var abwesenheit in abwZeitraumList)
                            {
                                if (abwesenheit.Grund == null)
                                {
                                    lehrerfehler.Add(new AbwesenheitPlausiFehlerViewModel(this, lehrer, abwesenheit,
                                        $"Für einen Abwesenheitszeitraum ist kein Grund angegeben"));
                                }
                                // Compared only when both dates are set; missing dates are
                                // reported by the second loop.
                                if (abwesenheit.VonDatum != null && abwesenheit.BisDatum != null && abwesenheit.BisDatum < abwesenheit.VonDatum)
                                {
                                    lehrerfehler.Add(new AbwesenheitPlausiFehlerViewModel(this, lehrer, abwesenheit,
                                        $"In einem Abwesenheitszeitraum liegt das Startdatum vor dem Enddatum"));
                                }
                                // Years 2000 and 2050 themselves pass, while a start date in 1999
                                // or 2051 is flagged. An unset date skips this check.
                                if (
                                    abwesenheit.VonDatum.HasValue &&
                                    (abwesenheit.VonDatum.Value.Year < 2000 || abwesenheit.VonDatum.Value.Year > 2050))
                                {
                                    lehrerfehler.Add(new AbwesenheitPlausiFehlerViewModel(this, lehrer, abwesenheit,
                                        $"Das Jahr des Startdatums liegt nicht zwischen 2000 und 2050"));
                                }
                                if (
                                    abwesenheit.BisDatum.HasValue &&
                                    (abwesenheit.BisDatum.Value.Year < 2000 || abwesenheit.BisDatum.Value.Year > 2050))
                                {
                                    lehrerfehler.Add(new AbwesenheitPlausiFehlerViewModel(this, lehrer, abwesenheit,
                                        $"Das Jahr des Enddatums liegt nicht zwischen 2000 und 2050"));
                                }
                            }

                            // Has no period filter, so missing start or end dates are reported for
                            // every absence of the movement.
                            var abwList =
                                from a in ((MitarbeiterBewegung)lehrer.StalaBewegung).Abwesenheiten
                                select a;

                            foreach (var abw in abwList)
                            {
                                if (abw.VonDatum == null)
                                {
                                    lehrerfehler.Add(new AbwesenheitPlausiFehlerViewModel(this, lehrer, abw,
                                        $"Ein Abwesenheitszeitraum hat kein Startdatum"));
                                }
                                if (abw.BisDatum == null)
                                {
                                    lehrerfehler.Add(new AbwesenheitPlausiFehlerViewModel(this, lehrer, abw,
                                        $"Ein Abwesenheitszeitraum hat kein Enddatum"));
                                }
                            }

                        }
                        if (lehrerfehler.Count > 0)
                        {
                            fehlerliste.Add(new HeaderPlausiFehlerViewModel(this, $"Lehrer"));
                            fehlerliste.AddRange(lehrerfehler);
                        }
                    }
                }
            }

            return fehlerliste;
        }

        /// <summary>
        /// Persists the BasisItemContext, resolved the same way as in Check.
        /// </summary>
        protected override void Save()
        {
            var context = Resolve<BasisItemContext>();
            context.Save();
        }
    }
}
