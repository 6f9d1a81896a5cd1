/*
 * Shows a NichtVersetzung model with two navigation commands. One goes back through the navigation
 * service. The other runs the callback handed in by the owner, so the owner decides what the next
 * page is.
 */
using RenriNex.ValreRix.Platform;
using System;
using System.Windows.Input;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
    public class NichtVersetzungsansichtViewModel : ModelViewModel
    {
        private readonly NichtVersetzung nichtVersetzung;
        /// <summary>
        /// Invoked as it stands by CommandNextPage; this class adds no logic around it.
        /// </summary>
        private readonly Action actionNextPage;

        public NichtVersetzungsansichtViewModel(ViewModel owner, NichtVersetzung nichtVersetzung, Action actionNextPage)
            : base(owner, nichtVersetzung)
        {
            this.nichtVersetzung = nichtVersetzung;
            this.actionNextPage = actionNextPage;
        }

        #region Commands

        public ICommand CommandBrowseBack
        {
            get { return this.Store.GetCommand(() => this.CommandBrowseBack, () => this.Resolve<INavigationService>().BrowseBack()); }
        }

        public ICommand CommandNextPage
        {
            get { return this.Store.GetCommand(() => this.CommandNextPage, () => this.actionNextPage()); }
        }

        #endregion
    }
}
