/*
 * Builds the staff overview page. Within one read-committed transaction it loads this school
 * year's teacher and administrative-staff movements with their related person data. It then hands
 * both sets, as one sequence, to MitarbeiterübersichtViewModel as the page content. The attributes
 * attach access, item-context, page and save workflows, with LehrerLesen needed to read and
 * SchuleAendern to edit.
 */
using RenriNex.Extensions;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    [Workflow(typeof(AclWorkflow<>), typeof(ItemContextWorkflow<>), typeof(PageWorkflow<>), typeof(SaveWorkflow<>), typeof(SaveFooterWorkflow<>))]
    [AclWorkflow("LehrerLesen", Aendern="SchuleAendern")]
    [DisplayName("Lehrer und Mitarbeiter")]
    public class MitarbeiterübersichtWorkflow : ContentViewModel
    {
        public MitarbeiterübersichtWorkflow(ViewModel owner, BasisItemContext context)
            : base(owner)
        {
            using (ItemContextTransaction<BasisItemContext> transaction = context.BeginTransaction(IsolationLevel.ReadCommitted))
            {
                // Each ThenFetch continues from the Fetch before it, so Lehrer is fetched again
                // for each branch to load the address, the movement list and the photo bitmap
                // along with each movement.
                List<LehrerBewegung> lehrerBewegungen = transaction.QueryLehrerBewegungenAlleDesSchuljahres()
                    .Fetch(bew => bew.Lehrer)
                    .ThenFetch(l => l.Adresse)
                    .Fetch(bew => bew.Lehrer)
                    .ThenFetchMany(l => l.LehrerBewegungen)
                    .Fetch(bew => bew.Lehrer)
                    .ThenFetch(l => l.FotoBitmap)
                    .ToList();

                List<VerwaltungsmitarbeiterBewegung> verwaltungsmitarbeiterBewegungen = transaction.QueryVerwaltungsmitarbeiterBewegungenAlleDesSchuljahres()
                    .Fetch(bew => bew.Verwaltungsmitarbeiter)
                    .ThenFetch(v => v.Adresse)
                    .Fetch(bew => bew.Verwaltungsmitarbeiter)
                    .ThenFetch(v => v.FotoBitmap)
                    .ToList();

                // Starting from an empty MitarbeiterBewegung list lets both subtypes merge into
                // one sequence, and Union drops duplicates.
                Content = new MitarbeiterübersichtViewModel(this, context, new List<MitarbeiterBewegung>().Union(lehrerBewegungen).Union(verwaltungsmitarbeiterBewegungen));
            }
        }
    }
}
