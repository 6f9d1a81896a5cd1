/*
 * Runs the class statistics plausibility check and saves corrections. Check groups all resolved
 * SchülerBewegung records by class, ordered by class name, and emits a header followed by that
 * class's missing gender, religion and nationality rows. Save writes the resolved BasisItemContext
 * with ReadCommitted isolation.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data;
using RenriNex.ViewModels;
using RenriNex.ValreRix.Basismodul;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    public class KlassenstatistikPlausiAnsichtViewModel : PlausiAnsichtViewModel
    {
        public KlassenstatistikPlausiAnsichtViewModel(ViewModel owner)
            : base(owner)
        {
        }

        protected override IEnumerable<PlausiFehlerViewModel> Check()
        {
            var result = new List<PlausiFehlerViewModel>();
            foreach (var klassenGruppe in this.Resolve<IEnumerable<SchülerBewegung>>().GroupBy(bew=>bew.Klasse).OrderBy(g=>g.Key.Bezeichnung))
            {
                var fehlerimKurs = new List<PlausiFehlerViewModel>();
                foreach(var bewegung in klassenGruppe)
                {
                    var person = bewegung.Schüler;
                    // Each movement's student is tested for all three fields, so one student can
                    // add up to three rows; for class 5a with one student missing gender and
                    // religion, the result gains a "Klasse 5a" header, then the Geschlecht and
                    // Konfession rows.
                    if (!person.Geschlecht.HasValue)
                        fehlerimKurs.Add(new GeschlechtPlausiFehlerViewModel(this, person));
                    if (person.Konfession == null)
                        fehlerimKurs.Add(new KonfessionPlausiFehlerViewModel(this, person));
                    if (person.Nationalität == null)
                        fehlerimKurs.Add(new NationalitätPlausiFehlerViewModel(this, person));
                }
                // Classes with no errors get no header at all.
                if (fehlerimKurs.Count > 0)
                {
                    result.Add(new HeaderPlausiFehlerViewModel(this, "Klasse " + klassenGruppe.Key.Bezeichnung));
                    result.AddRange(fehlerimKurs);
                }
            }
            return result;
        }

        protected override void Save()
        {
            this.Resolve<BasisItemContext>().Save(IsolationLevel.ReadCommitted);
        }
    }
}
