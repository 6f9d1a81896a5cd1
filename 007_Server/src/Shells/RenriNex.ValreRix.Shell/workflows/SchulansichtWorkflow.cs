/*
 * Opens the school view. Inside a transaction it loads the school, then queries that school again
 * by Id with eager fetches. The fetches cover its address, the emergency physician with that
 * physician's address, the letterhead bitmap, and the principal, deputy, secretariat and
 * caretaker, each with their photo.
 */
using System.ComponentModel;
using System.Linq;
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
    [Workflow(typeof(AclWorkflow<>),
              typeof(ItemContextWorkflow<>),
              typeof(PageWorkflow<>),
              typeof(SaveWorkflow<>),
              typeof(SaveFooterWorkflow<>))]
    [AclWorkflow(Aendern = "SchuleAendern")]
    [DisplayName("Schule")]
    public class SchulansichtWorkflow : ContentViewModel
    {
        public SchulansichtWorkflow(ViewModel owner, BasisItemContext context) : base(owner)
        {
            using ItemContextTransaction<BasisItemContext> t = context.BeginTransaction();

            var schule = context.GetSchule(t);
            var models = BasisItemContextTransaction.Query<Schule>(t)
           .Where(sch => sch.Id == schule.Id)
           .Fetch(sch => sch.Adresse) // Hint: Single Relationship to ONE
           .Fetch(sch => sch.Notfallmediziner)
               .ThenFetch(a => a.Adresse)
           .Fetch(sch => sch.BriefkopfBitmap)
           .Fetch(sch => sch.Rektor)
               .ThenFetch(l => l.FotoBitmap)
           .Fetch(sch => sch.Konrektor)
               .ThenFetch(l => l.FotoBitmap)
           .Fetch(sch => sch.Sekretariat)
               .ThenFetch(l => l.FotoBitmap)
           .Fetch(sch => sch.Hausmeister)
               .ThenFetch(l => l.FotoBitmap)
           .ToList();

            // Created while the transaction is still open; the using declaration disposes the
            // transaction when the constructor returns.
            Content = new SchulansichtViewModel(this, schule, ViewModelMode.Ansicht);
        }
    }
}
