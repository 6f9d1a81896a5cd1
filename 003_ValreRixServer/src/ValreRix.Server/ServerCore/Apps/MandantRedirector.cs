using System.Linq;
using RenriNex.Entities;
using RenriNex.ValreRix.Basismodul;
using RenriNex.ValreRix.Platform;

namespace ValreRix.ServerCore {
    /// <summary>
    /// Die Wahl der Schule (Mandant): Gibt es mehr als eine Schule, führt die Sitzung zuerst zur Schulauswahl
    /// (<see cref="MandantChooserViewModel"/>); danach lösen die Seiten die Persistenzdienste der gewählten Schule auf.
    /// Mit einer Schule gibt es keine Auswahl (MandantId null).
    /// </summary>
    public class MandantRedirector : PageRedirector<MandantChooserViewModel> {
        ItemPersistenceServiceFactory<BasisItemContext> chosenFactory;
        int? chosenMandantId;

        public MandantRedirector(IRedirector subRedirector = null)
            : base(subRedirector) {
        }

        protected override bool ShouldRedirect(TopicViewModel topic) {
            var state = topic.Resolve<UserSessionState>();
            var configurationService = topic.Resolve<IConfigurationService>();

            if (!state.HasChosenMandant) {
                using (var context = configurationService.CreatePersistenceServiceFactory().CreatePersistenceService().CreateContext())
                using (var transaction = context.BeginTransaction()) {
                    return transaction.Query<Schule>().Count() > 1;
                }
            }

            if (chosenFactory == null || chosenMandantId != state.MandantId) {
                chosenFactory = configurationService.CreatePersistenceServiceFactory(state.MandantId);
                chosenMandantId = state.MandantId;
            }

            // jede Seite (auch eines neuen Tabs) arbeitet mit der gewählten Schule
            if (topic.Resolve<ItemPersistenceServiceFactory<BasisItemContext>>() != chosenFactory) {
                topic.RegisterInstance(chosenFactory);
                topic.RegisterInstance(chosenFactory.CreatePersistenceService(null));
            }

            return false;
        }
    }
}
