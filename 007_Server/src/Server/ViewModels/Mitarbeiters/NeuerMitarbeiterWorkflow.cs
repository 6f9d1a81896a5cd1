/*
 * Creates new administrative staff and is guarded by the same LehrerErstellen permission as the
 * teacher flow. It resolves the BasisItemContext, registers the Neu mode and shows a view for a
 * new VerwaltungsmitarbeiterBewegung. Save goes through the persistence service with validation
 * and notification. Save-and-new checks validity, saves read-committed and starts another new
 * movement.
 */
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using System.Data;
using System.Windows.Input;

namespace RenriNex.ValreRix.Basismodul
{
    [Workflow(typeof(AclWorkflow<>), typeof(ItemContextWorkflow<>), typeof(SaveWorkflow<>))]
    [AclWorkflow("LehrerErstellen")]
    public class NeuerMitarbeiterWorkflow : ContentViewModel
    {
        private readonly BasisItemContext context;

        public NeuerMitarbeiterWorkflow(ViewModel owner)
            : base(owner)
        {
            context = Resolve<BasisItemContext>();
            RegisterInstance(ViewModelMode.Neu);
            Content = new VerwaltungsmitarbeiterBewegungansichtViewModel(this, context.CreateNewVerwaltungsmitarbeiterBewegung(), ViewModelMode.Neu);
        }

        public ICommand CommandClose
        {
            get
            {
                return Store.GetCommand(() => CommandClose, () =>
                {
                    Resolve<INavigationService>().BrowseBack();
                });
            }
        }

        public ICommand CommandSave
        {
            get
            {
                return Store.GetCommand(() => CommandSave, () =>
                {
                    Resolve<ItemPersistenceService<BasisItemContext>>().SaveIfValidAndNotify(context, this, this);
                });
            }
        }

        public ICommand CommandSaveAndNew
        {
            get
            {
                return Store.GetCommand(() => CommandSaveAndNew, () =>
                {
                    // Nothing is saved when validation fails, and the content keeps the entry
                    // being edited.
                    if (ViewModelTreeHelper.CheckValid(this, this))
                    {
                        // The save comes before a new movement is created, so the next record is
                        // added to the context only after the previous one is stored.
                        context.Save(IsolationLevel.ReadCommitted);
                        Content = new VerwaltungsmitarbeiterBewegungansichtViewModel(this, context.CreateNewVerwaltungsmitarbeiterBewegung(), ViewModelMode.Neu);
                    }
                });
            }
        }
    }
}
