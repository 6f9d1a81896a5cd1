/*
 * Decides whether to show LicensingCheckViewModel. It downloads and installs the license once per
 * session, then redirects while activation is pending or expiring, or for a demo without the Debug
 * option, as long as HasShownActivation is unset.
 */
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using System;
using System.Data;
using System.Windows;

namespace RenriNex.ValreRix.Basismodul
{
	public class LicensingCheckRedirector : PageRedirector<LicensingCheckViewModel>
	{
		public LicensingCheckRedirector(IRedirector subRedirector = null)
			: base(subRedirector)
		{
		}

		protected override bool ShouldRedirect(TopicViewModel topic)
		{
			var persistenceFactory = topic.Resolve<ItemPersistenceServiceFactory<BasisItemContext>>();
			var state = topic.Resolve<UserSessionState>();
			var commandLineOptions = topic.Resolve<UserCommandLineOptions>();

			using (var context = persistenceFactory.CreatePersistenceService().CreateContext())
			{
				// Any failure in the download or the save is swallowed, and the flag is set
				// regardless, so only one attempt is made per session.
				if (!state.HasDownloadedLicense)
				{
					try
					{
						context.Schule.DownloadAndInstallLicense();
						context.Save(IsolationLevel.ReadCommitted);
					}
					catch (Exception)
					{
					}

					state.HasDownloadedLicense = true;
				}

				// LicensingCheckViewModel sets HasShownActivation on most of its paths, which
				// stops repeat redirects.
				if (!state.HasShownActivation && (context.Schule.IsActivationPending == true || context.Schule.IsActivationExpiring || (context.Schule.IsDemo == true && !commandLineOptions.Debug)))
				{
					return true;
				}
			}

			return false;
		}
	}
}
