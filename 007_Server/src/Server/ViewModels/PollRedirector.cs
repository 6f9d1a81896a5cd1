/*
 * Decides whether to redirect to PollViewModel, using its own date window, the HasSkipPoll session
 * flag and PollViewModel.LoadRows. It skips outside the window, for IsSaarbruecken schools, or
 * when the school's serial already appears in the downloaded rows.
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
	public class PollRedirector : PageRedirector<PollViewModel>
	{

		public PollRedirector(IRedirector subRedirector = null)
			: base(subRedirector)
		{
		}

		protected override bool ShouldRedirect(TopicViewModel topic)
		{
			var start = new DateTime(2017, 9, 28);
			var end = new DateTime(2017, 11, 3);

			// Inclusive bounds at midnight, so the end day counts only at its first instant.
			var hasPollStart = start <= DateTime.Now && DateTime.Now <= end;

			var state = topic.Resolve<UserSessionState>();
			var commandLineOptions = topic.Resolve<UserCommandLineOptions>();

			if (state.HasSkipPoll)
			{
				return false;
			}

			if (!hasPollStart)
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
						var rows = PollViewModel.LoadRows(context);
						
						// Matches on the "Serial" column. A hit sets HasSkipPoll, so the session
						// never asks again.
						if (rows.Any(row => (string)row["Serial"] == context.Schule.Serial))
						{
							state.HasSkipPoll = true;
							return false;
						}

						return hasPollStart;
					}
					catch (WebException exception)
					{
						if (exception.Status == WebExceptionStatus.ProtocolError)
						{
							var response = exception.Response as HttpWebResponse;
							// A 404 means no poll rows exist yet, so the poll is still shown.
							// Other web errors show a message box and also return true.
							if (response != null && response.StatusCode == HttpStatusCode.NotFound)
							{
								return hasPollStart;
							}
						}

						topic.Resolve<IDialogService>().ShowMessageBox(exception.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None); ;
						return true;
					}



				}
			}

			// Reached only for IsSaarbruecken schools, which never see the poll and are flagged to
			// skip it.
			state.HasSkipPoll = true;
			return false;
		}
	}
}
