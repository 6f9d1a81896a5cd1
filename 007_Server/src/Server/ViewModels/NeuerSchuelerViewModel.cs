/*
 * Hosts the form for entering a new pupil. It takes the pupil movement from the resolved
 * NeuerSchülerWorkflow and shows it in Neu mode. Both save commands write to the context resolved
 * once in the constructor. Save hands validation, saving and notification to the persistence
 * service. Save-and-new validates and saves, asks the workflow for a fresh movement, and swaps in
 * a new form.
 */
using System.Windows.Input;
using RenriNex.ViewModels;
using RenriNex.Remoting.Server;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    public class NeuerSchülerViewModel : ContentViewModel
    {
        private readonly BasisItemContext context;

        public NeuerSchülerViewModel(ViewModel owner)
            : base(owner)
        {
            this.context = this.Resolve<BasisItemContext>();
            this.Content = new SchülerBewegungansichtViewModel(this, this.Resolve<NeuerSchülerWorkflow>().SchülerBewegung, ViewModelMode.Neu);
        }

        public ICommand CommandClose
        {
            get
            {
                return this.Store.GetCommand(() => this.CommandClose, () => this.Resolve<RenriNex.ValreRix.Platform.INavigationService>().BrowseBack());
            }
        }

        public ICommand CommandSave
        {
            get
            {
                return this.Store.GetCommand(() => this.CommandSave, () =>
                {
                    this.Resolve<ItemPersistenceService<BasisItemContext>>().SaveIfValidAndNotify(this.context, this, this);
                });
            }
        }

        public ICommand CommandSaveAndNew
        {
            get
            {
                return this.Store.GetCommand(() => this.CommandSaveAndNew, () =>
                {
                    // If the tree is not valid, nothing is saved and the current form stays in
                    // place.
                    if (RenriNex.ValreRix.Platform.ViewModelTreeHelper.CheckValid(this, this))
                    {
                        this.context.Save();
                        // Must run before SchülerBewegung is read again below; otherwise the new
                        // form would wrap the movement that was just saved.
                        this.Resolve<NeuerSchülerWorkflow>().CreateNewSchülerBewegung();
                        // Content may be null, hence the check before the old form is disposed and
                        // replaced.
                        if (this.Content != null)
                        {
                            this.Content.Dispose();
                        }
                        this.Content = new SchülerBewegungansichtViewModel(this, this.Resolve<NeuerSchülerWorkflow>().SchülerBewegung, ViewModelMode.Neu);
                    }
                });
            }
        }
    }
}
