/*
 * Shows the user overview as page content during first setup and lets the user continue only after
 * at least one user exists. Its context is registered before the content is constructed, so the
 * overview resolves this same context and CommandOk saves the users created there.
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

namespace RenriNex.ValreRix.Administration
{
    [Workflow()]
	public class InitUserViewModel : ContentViewModel<BenutzerübersichtViewModel>
    {
        private readonly BasisItemContext context;
        private readonly RedirectionArgs redirectionArgs;

        public InitUserViewModel(ViewModel owner, RedirectionArgs redirectionArgs)
			: base(owner)
        {
			this.redirectionArgs = redirectionArgs;
			this.context = base.Resolve<ItemPersistenceService<BasisItemContext>>().CreateContext(this);
			RegisterInstance(context);

			Content = new BenutzerübersichtViewModel(this);
		}

		public ICommand CommandOk
        {
            get
            {
                return Store.GetCommand(() => CommandOk, () =>
                {
                    // Counts the overview's Users collection, which includes users just added and
                    // not yet saved, unlike InitSerialViewModel, which queries the database.
                    if (Content.Users.Cast<object>().Count() != 0)
                    {
						// InitUserRedirector counts User rows in the database, so saving must come
						// before navigating or the redirect condition would still hold.
						context.Save(IsolationLevel.ReadCommitted);
						this.Resolve<INavigationService>().BrowseTo(redirectionArgs.Target);
                    }
                    else
                    {
                        this.Resolve<IDialogService>().ShowMessageBox(
                            "Sie müssen mindestens einen Benutzer anlegen um fortfahren zu können.",
                            "Hinweis",
                            MessageBoxButton.OK,
                            MessageBoxImage.Asterisk);
                    }
                });
            }
        }
    }
}
