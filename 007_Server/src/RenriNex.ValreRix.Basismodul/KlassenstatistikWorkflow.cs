/*
 * Workflow for class statistics. Inside a read-committed transaction it loads the student
 * movements in normal classes, fetching class, class teacher and student eagerly, and registers
 * them as IEnumerable<SchülerBewegung>. A plausibility view opens first and leads to the
 * statistics view.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RenriNex.Entities;
using RenriNex.ViewModels;
using RenriNex.ValreRix.Basismodul.Localization;
using RenriNex.ValreRix.Platform;

namespace RenriNex.ValreRix.Basismodul
{
    [Workflow(typeof(ItemContextWorkflow<>))]
    public class KlassenstatistikWorkflow : GraphWorkflow
    {
        public KlassenstatistikWorkflow(ViewModel owner, BasisItemContext context)
            : base(owner)
        {
            using (ItemContextTransaction<BasisItemContext> tx = context.BeginTransaction(IsolationLevel.ReadCommitted))
            {
                // ToList runs the query before the transaction is disposed, so the registered list
                // needs no open transaction when the pages read it.
                var normaleKlassen = tx.QuerySchülerBewegungenInNormalenKlassen().Fetch(bewegung => bewegung.Klasse).ThenFetch(klasse => klasse.Klassenlehrer).Fetch(bewegung => bewegung.Schüler).ToList();

                RegisterInstance<IEnumerable<SchülerBewegung>>(normaleKlassen);
            }

            AddNode<KlassenstatistikPlausiAnsichtViewModel, NextGraphEdges<KlassenstatistikViewModel>>();
            // This node is added without edges.
            AddNode<KlassenstatistikViewModel>();

            Start<KlassenstatistikPlausiAnsichtViewModel>();
        }


    }
}
