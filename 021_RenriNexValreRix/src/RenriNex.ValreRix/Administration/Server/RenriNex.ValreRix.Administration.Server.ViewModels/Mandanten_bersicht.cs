/*
 * Lists all schools with their addresses and offers commands to restore a backup, download and
 * install licences, create a school and open the import page. Each load or refresh opens a
 * short-lived context and transaction and refills the same ObservableCollection, which stays
 * registered. The licence refresh saves every school after trying to install its licence and
 * reports whether any school is not multi-client capable; creating a further school is refused in
 * that case.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Input;
using RenriNex.Entities;
using RenriNex.Entities.Queryable;
using RenriNex.ValreRix.Basismodul;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using log4net;
using System.ComponentModel;

namespace RenriNex.ValreRix.Administration
{
	[Workflow(typeof(PageWorkflow<>))]
    [DisplayName("Liste der Schulen")]
    public class MandantenübersichtViewModel : ViewViewModel, IRemoteFetchHint
    {
        /// <summary>
        /// One collection instance lives as long as the view model; refreshes clear and refill it
        /// instead of replacing it.
        /// </summary>
        private readonly ObservableCollection<RenriNex.ValreRix.Basismodul.Schule> mandanten;
        private readonly ICommand commandRestore;

        private static readonly ILog log = LogManager.GetLogger(typeof(MandantenübersichtViewModel));

        public MandantenübersichtViewModel(ViewModel owner)
			: base(owner)
        {
            using (var context = Resolve<ItemPersistenceService<BasisItemContext>>().CreateContext(null))
            {
                using (var tx = context.BeginTransaction(IsolationLevel.ReadCommitted))
                {
                    this.mandanten = new ObservableCollection<Schule>(
                        tx.Query<Schule>().Fetch(x => x.Adresse).ToList());
                }
            }

            RegisterInstance(mandanten);

			// After the restore the list is rebuilt from the database, because entries loaded
			// before the restore may no longer match it.
			this.commandRestore = new RelayCommand(p =>
			{
				AdminBackupRestoreViewModel.Restore(this);
				
				// Refilled item by item, so the registered instance and its bindings are kept.
				this.mandanten.Clear();
				using (var context = Resolve<ItemPersistenceService<BasisItemContext>>().CreateContext(null))
				{
					using (var tx = context.BeginTransaction(IsolationLevel.ReadCommitted))
					{
						foreach (var mandant in tx.Query<Schule>().Fetch(x => x.Adresse))
						{
							this.mandanten.Add(mandant);
						}
					}
				}
			});
		}

		[Remote(Fetch = true)]
        public IEnumerable Mandanten
        {
            get
            {
                return (IEnumerable)Store.GetViewModel(() => Mandanten, () => this.mandanten);
            }
        }

        [Remote(Fetch = true)]
		public ICommand CommandRestore
		{
            get { return this.commandRestore; }
        }

        [Remote(Fetch = true)]
        public ICommand CommandDownloadAndInstallLicenses
		{
			get
			{
				return Store.GetCommand(() => CommandDownloadAndInstallLicenses, () =>
				{
                    this.DownloadAndInstallAllLicensesAndReturnIfJemandNichtMandantenfähig();
                });
			}
		}

		[Remote(Fetch = true)]
        public ICommand BrowseToNeuerMandant
        {
            get
            {
                return Store.GetCommand(() => BrowseToNeuerMandant, () =>
                {
					// The licence refresh runs first, so the check uses the licence state just
					// installed.
					var jemandNichtMandantenfähig = this.DownloadAndInstallAllLicensesAndReturnIfJemandNichtMandantenfähig();

					if (jemandNichtMandantenfähig)
                    {
                        this.Resolve<IDialogService>().ShowMessageBox(
                            "Mindestens eine der bereits bestehenden Schulen ist nicht mandantenfähig! Eine weitere Schule kann nicht angelegt werden.",
                            "Hinweis",
                            MessageBoxButton.OK,
                            MessageBoxImage.Asterisk);
                    }
                    else
                    {
                        var dialogModel = new NeuerMandantDialogModel(this, this.mandanten);
                        this.Resolve<IDialogService>().ShowDialog(dialogModel);
                    }
                });
            }
        }

        /// <summary>
        /// Clears the list, then inside one saving transaction loads every school with its address,
        /// tries to install its licence and adds it back. A WebException is logged as a warning and
        /// the loop continues with the next school; other exceptions leave the method. Example:
        /// with three schools where only the second reports IsMandantenfaehigValid false, the
        /// result is true.
        /// </summary>
        private Boolean DownloadAndInstallAllLicensesAndReturnIfJemandNichtMandantenfähig()
		{
			var jemandNichtMandantenfähig = false;
			this.mandanten.Clear();

			using (var context = Resolve<ItemPersistenceService<BasisItemContext>>().CreateContext(null))
			{
				// Running the loop inside Save commits the licence changes made to the schools
				// with the read-committed transaction.
				context.Save(tx =>
				{
					foreach (var schule in tx.Query<Schule>().Fetch(x => x.Adresse).ToList())
					{
						try
						{
							schule.DownloadAndInstallLicense();
						}
						catch (WebException ex)
						{
							log.Warn(ex.Message, ex);
						}

						// Only an explicit false sets the flag; once set, it stays true for the
						// rest of the loop.
						if (schule.IsMandantenfaehigValid == false)
							jemandNichtMandantenfähig = true;

						this.mandanten.Add(schule);
					}
				}, IsolationLevel.ReadCommitted);
			}

			return jemandNichtMandantenfähig;
		}

		[Remote(Fetch = true)]
		public ICommand ImportMandanten
		{
			get
			{
				return Store.GetCommand(() => ImportMandanten, () =>
				{
					this.Resolve<INavigationService>().BrowseTo<ImportMandantViewModel>();
				});
			}
		}

		/// <summary>
		/// Each path names a property fetched for every school in Mandanten; Adresse.Ort relies on
		/// the address that the loads fetch eagerly.
		/// </summary>
		public void EnumRemoteFetchPaths(RemoteFetchPathCollection remoteFetchPaths)
        {
            remoteFetchPaths.Add("Mandanten[].Schulname");
            remoteFetchPaths.Add("Mandanten[].Schulname2");
            remoteFetchPaths.Add("Mandanten[].Adresse.Ort");
            remoteFetchPaths.Add("Mandanten[].Serial");
			remoteFetchPaths.Add("Mandanten[].DBGuid");
			remoteFetchPaths.Add("Mandanten[].IsMandantenfaehig");
            remoteFetchPaths.Add("Mandanten[].LizenzStatus");
            remoteFetchPaths.Add("Mandanten[].CommandDelete");
			remoteFetchPaths.Add("Mandanten[].CommandRestore");
		}
    }
}
