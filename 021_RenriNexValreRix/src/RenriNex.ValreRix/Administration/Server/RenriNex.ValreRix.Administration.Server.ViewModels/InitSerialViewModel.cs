/*
 * Shows the school list as page content during first setup and lets the user continue only once a
 * school exists. Its own context is created and registered before the content is built. CommandOk
 * checks the database, not the displayed list, and then navigates to the target that
 * InitSerialRedirector intercepted. While no school exists, the command only shows a hint and the
 * page stays open.
 */
using System;
using System.Data;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using RenriNex.Entities;
using RenriNex.Entities.Queryable;
using RenriNex.ValreRix.Basismodul;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using System.Windows.Markup;
using System.ComponentModel;

namespace RenriNex.ValreRix.Administration
{
    [Workflow(typeof(PageWorkflow<>))]
    [DisplayName("Initialisierung der Schulen")]
	public class InitSerialViewModel : ContentViewModel
    {
        private readonly BasisItemContext context;
        /// <summary>
        /// Holds the navigation target that was intercepted; CommandOk continues to it.
        /// </summary>
        private readonly RedirectionArgs redirectionArgs;

        public InitSerialViewModel(ViewModel owner, RedirectionArgs redirectionArgs)
			: base(owner)
        {
			this.redirectionArgs = redirectionArgs;

			this.context = base.Resolve<ItemPersistenceService<BasisItemContext>>().CreateContext(this);
			RegisterInstance(context);

			Content = new MandantenübersichtViewModel(this);
        }

        public ICommand CommandOk
        {
            get
            {
                return Store.GetCommand(() => CommandOk, () =>
                {
                    using (var tx = context.BeginTransaction(IsolationLevel.ReadCommitted))
                    {
                        // Counts saved Schule rows in the database, not the items shown in
                        // Content, so a school counts only after it has been written.
                        if (tx.Query<Schule>().Count() != 0)
                        {
                            //zugriff auf wf um redirecter aktiv zu machen
                            this.Resolve<INavigationService>().BrowseTo(this.redirectionArgs.Target);
                        }
                        else
                        {
                            // With no school the page stays open and only this hint is shown.
                            this.Resolve<IDialogService>().ShowMessageBox(
                                "Sie müssen mindestens eine Schule anlegen um fortfahren zu können.",
                                "Hinweis",
                                MessageBoxButton.OK,
                                MessageBoxImage.Asterisk);
                        }
                    }
                });
            }
        }
    }
}
