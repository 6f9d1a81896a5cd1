/*
 * Decides whether to redirect to AnwendertreffenViewModel. It does so only inside a fixed date
 * window, only for schools whose IsSaarbruecken is not true, and only while the school's serial is
 * absent from the rows that AnwendertreffenViewModel.LoadRows downloads. Once a skip is decided,
 * HasSkipAnwendertreffen in UserSessionState short-circuits later checks in the same session.
 */
using RenriNex.Entities;
using RenriNex.ValreRix.Administration;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using GenericParsing;
using System;
using System.Linq;
using System.Net;
using System.Windows;

namespace RenriNex.ValreRix.Basismodul
{
	public class AnwendertreffenRedirector : PageRedirector<AnwendertreffenViewModel>
	{
		public AnwendertreffenRedirector(IRedirector subRedirector = null)
			: base(subRedirector)
		{
		}

		protected override bool ShouldRedirect(TopicViewModel topic)
		{
			var start = new DateTime(2018, 11, 14);
			var end = new DateTime(2018, 11, 30);

			// Both bounds are inclusive, but the bounds are midnight values, so the end day counts
			// only at its first instant.
			var hasAnwendertreffenStart = start <= DateTime.Now && DateTime.Now <= end;

			var state = topic.Resolve<UserSessionState>();
			var commandLineOptions = topic.Resolve<UserCommandLineOptions>();

			if (state.HasSkipAnwendertreffen)
			{
				return false;
			}

			if (!hasAnwendertreffenStart)
			{
				return false;
			}

			var persistenceFactory = topic.Resolve<ItemPersistenceServiceFactory<BasisItemContext>>();

			using (var context = persistenceFactory.CreatePersistenceService().CreateContext())
			{
				if (!(context.Schule.IsSaarbruecken ?? false))
				{
					try
					{
						var rows = AnwendertreffenViewModel.LoadRows(context);

						// A row whose lowercase "serial" column equals the school's serial sets
						// the session skip flag and suppresses the page.
						if (rows.Any(row => (string)row["serial"] == context.Schule.Serial))
						{
							state.HasSkipAnwendertreffen = true;
							return false;
						}

						return hasAnwendertreffenStart;
					}
					catch (WebException exception)
					{
						// A 404 is treated as an empty list, so the page is still shown. Any other
						// web error is reported in a message box and also returns true.
						if (exception.Status == WebExceptionStatus.ProtocolError)
						{
							var response = exception.Response as HttpWebResponse;
							if (response != null && response.StatusCode == HttpStatusCode.NotFound)
							{
								return hasAnwendertreffenStart;
							}
						}

						topic.Resolve<IDialogService>().ShowMessageBox(exception.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None); ;
						return true;
					}
				}
			}

			// Reached only for IsSaarbruecken schools, which are flagged to skip without any
			// download.
			state.HasSkipAnwendertreffen = true;
			return false;
		}
	}
}
