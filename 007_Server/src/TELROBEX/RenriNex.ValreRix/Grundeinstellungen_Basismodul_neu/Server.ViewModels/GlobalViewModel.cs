/*
 * Edits the Import setting of the Global record. The constructor copies the current value into the
 * Import property, and the save command writes the property back inside a serializable transaction
 * on BasisItemContext. The back command only navigates back.
 */
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using System.Data;
using System.Windows.Input;

namespace RenriNex.ValreRix.Basismodul
{
    [WorkflowAttribute(
        typeof(ItemContextWorkflow<>))]
    public class GlobalViewModel : ViewViewModel
    {
        public GlobalViewModel(
            ViewModel owner
            )
            : base(
                  owner
                  )
        {
            {
                // Captured by the save lambda, so saving uses the context resolved when this view
                // model was built.
                BasisItemContext context = this.Resolve<BasisItemContext>();

                this.CommandBrowseBack = new RelayCommand(
                    p =>
                    {
                        this.Resolve<INavigationService>().BrowseBack();
                    });

                this.CommandSave = new RelayCommand(
                    p =>
                    {
                        context.Save(
                            tx =>
                            {
                                // The record is fetched through the transaction object rather than
                                // reusing context.Global, so the write happens inside the
                                // serializable transaction.
                                Global global = context.GetGlobal(tx);
                                global.Import = this.Import;
                            },
                            IsolationLevel.Serializable);
                    });
                // Runs after the commands exist, and the save lambda reads this.Import only when
                // executed, so whatever the client set by then is what gets stored.
                this.Import = context.Global.Import;
            }
        }

        #region "Commands"

        [Remote(Fetch = true)]
        public ICommand CommandBrowseBack
        {
            get;
        }

        [Remote(Fetch = true)]
        public ICommand CommandSave
        {
            get;
        }

        #endregion

        #region "Properties"

        [Remote(Fetch = true)]
        public string Import
        {
            get; set;
        }

        #endregion

    }
}
