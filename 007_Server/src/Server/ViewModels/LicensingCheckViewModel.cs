/*
 * Licensing page that picks one path at construction. A pending activation rechecks the license.
 * An expiring activation asks for a Schuelerzahl through ActivationExpiringViewModel. Anything
 * else shows an optional demo notice and browses on. Most paths set HasShownActivation so that
 * LicensingCheckRedirector stops redirecting. The child view model calls SendLizenzRequest,
 * SetActivationPending and CommandNextPage.
 */
using RenriNex.Entities;
using RenriNex.ValreRix.Administration;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using System;
using System.Data;
using System.Linq.Expressions;
using System.Net;
using System.Windows;
using System.Windows.Input;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
	[Workflow(typeof(LicensingCheckRedirector))]
	public class LicensingCheckViewModel : ContentViewModel
	{
		/// <summary>
		/// Created lazily through Store. It browses to the redirect target without setting any
		/// flag.
		/// </summary>
		public ICommand CommandNextPage
		{
			get => Store.GetCommand(() => CommandNextPage, () =>
			{
				Resolve<INavigationService>().BrowseTo(redirectionArgs.Target);
			});
		}

		private readonly ItemPersistenceService<BasisItemContext> persistenceService;
		private readonly UserSessionState state;
		private readonly RedirectionArgs redirectionArgs;
		private readonly BasisItemContext context;

		public LicensingCheckViewModel(ViewModel owner, ItemPersistenceService<BasisItemContext> persistenceService, UserSessionState state, RedirectionArgs redirectionArgs)
			: base(owner)
		{
			this.persistenceService = Resolve<ItemPersistenceService<BasisItemContext>>();
			this.state = state;
			this.redirectionArgs = redirectionArgs;

			this.context = persistenceService.CreateContext(this);

			if (context.Schule.IsActivationPending == true)
			{
				CheckActivation();
			}
			else if (context.Schule.IsActivationExpiring)
			{
				Reactivate();
			}
			else
			{
				if (context.Schule.IsDemo == true && !Resolve<UserCommandLineOptions>().Debug)
				{
					this.Resolve<IDialogService>().ShowMessageBox("Dies ist eine DEMOVERSION. Die eingegebenen Daten können nicht in die Vollversion übernommen werden.", "Hinweis", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.None, MessageBoxOptions.None);
				}

				state.HasShownActivation = true;
				Resolve<INavigationService>().BrowseTo(redirectionArgs.Target);
			}
		}

		private void CheckActivation()
		{
			string message = string.Empty;

			try
			{
				this.DownloadAndInstallLicense();
				message = "Es können keine neuen Schüler bis zur erneuten Aktivierung angelegt werden.";
			}
			catch (WebException exception)
			{
				// A 404 response gives the contract hint. Any other web error gives a connection
				// message that includes the error text. Exceptions that are not web errors
				// propagate.
				if (exception.Response != null && ((HttpWebResponse)exception.Response).StatusCode == HttpStatusCode.NotFound)
				{
					message = "Ihre Lizenzdatei konnte nicht online aktiviert werden. Eventuell ist Ihr Nutzungsvertrag abgelaufen. Es können keine neuen Schüler bis zur erneuten Aktivierung angelegt werden.";
				}
				else
				{
					message = string.Format("Bitte stellen Sie sicher, dass Ihre Internetverbindung funktioniert: Folgender Fehler ist aufgetreten: {0}", exception.Message);
				}
			}

			// The status is read after the download attempt, so a successful install can change
			// it. For Pfui the pending flag is cleared and saved, but HasShownActivation stays
			// unset.
			if (context.Schule.LizenzStatus == LizenzStatus.Pfui)
			{
				context.Schule.IsActivationPending = false;
				context.Save(IsolationLevel.ReadCommitted);

				Resolve<INavigationService>().BrowseTo(redirectionArgs.Target);
			}
			else if (context.Schule.LizenzStatus == LizenzStatus.Ok)
			{
				state.HasShownActivation = true;
				Resolve<INavigationService>().BrowseTo(redirectionArgs.Target);
			}
			else
			{
				state.HasShownActivation = true;
				// Any other status keeps the user on this page and shows the message chosen in the
				// try block.
				Content = new ActivationExpiredViewModel(this) { Message = message };
			}
		}


		private void Reactivate()
		{
			state.HasShownActivation = true;

			// IsSaarbruecken schools skip the prompt. Pending is set directly, so a later session
			// goes through CheckActivation instead.
			if (!(context.Schule.IsSaarbruecken ?? false))
			{
				Content = new ActivationExpiringViewModel(this) { Schuelerzahl = context.SchülerBewegungenInNormalenKlassenCount };
			}
			else
			{
				SetActivationPending();
				Resolve<INavigationService>().BrowseTo(redirectionArgs.Target);
			}
		}

		public void SetActivationPending()
		{
			context.Schule.IsActivationPending = true;
			// Saved at once, so the pending state persists beyond this session.
			context.Save(IsolationLevel.ReadCommitted);
		}

		/// <summary>
		/// Requests a relative script under Schule.UriLicenseBase with the escaped serial,
		/// Lizenznehmer and Ort. It returns true once a response arrives and false on any
		/// WebException.
		/// </summary>
		public bool SendLizenzRequest(int schuelerzahl)
		{
			try
			{
				using (WebHelper.WebRequestFactory.CreateWebRequest(new Uri(Schule.UriLicenseBase, string.Format("reactivate.php?serial={0}&schule={1}&schuelerzahl={2}&schulort={3}",
					Uri.EscapeDataString(context.Schule.Serial),
					Uri.EscapeDataString(context.Schule.Lizenznehmer),
					schuelerzahl,
					Uri.EscapeDataString(context.Schule.Adresse.Ort ?? string.Empty)))).GetResponse())
				{

				}

				return true;
			}
			catch (WebException)
			{
				return false;
			}
		}

		private void DownloadAndInstallLicense()
		{
			context.Schule.DownloadAndInstallLicense();
		}
	}
}
