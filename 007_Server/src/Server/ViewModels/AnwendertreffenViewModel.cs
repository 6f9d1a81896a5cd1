/*
 * Collects Participant entries for the Anwendertreffen and posts them to a web script. The
 * constructor counts free places once from a remote CSV, and CommandAdd caps the list at that
 * count. CommandSend validates the list, then posts each participant or a single decline.
 * CommandNextPage and each successful send set HasSkipAnwendertreffen and browse to
 * redirectionArgs.Target, so the redirector does not show the page again in the session. LoadRows
 * is shared with AnwendertreffenRedirector.
 */
using RenriNex.Entities;
using RenriNex.ValreRix.Administration;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using GenericParsing;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace RenriNex.ValreRix.Basismodul
{
	[Workflow(typeof(ValidationRedirector))]
	public class AnwendertreffenViewModel : ViewViewModel
	{
		/// <summary>
		/// Row edited in the UI. Name, Vorname and Rolle start empty, while Email starts null.
		/// </summary>
		public class Participant
		{
			[Remote(Fetch = true)]
			public string Name { get; set; } = string.Empty;
			[Remote(Fetch = true)]
			public string Vorname { get; set; } = string.Empty;	
			[Remote(Fetch = true)]
			public string Rolle { get; set; } = string.Empty;	
			[Remote(Fetch = true)]
			public string Email { get; set; }
			[Remote(Fetch = true)]
			public bool Essen { get; set; }
		}

		public const int PlaetzeGesamt = 35;

		[Remote(Fetch = true)]
		public ObservableCollection<Participant> Participants { get; } = new ObservableCollection<Participant>();
		[Remote(Fetch = true)]
		public bool IsSaarbruecken { get; }
		[Remote(Fetch = true)]
		public int PlaetzeFreiCount { get; }
		[Remote(Fetch = true)]
		public ICommand CommandNextPage { get; }
		[Remote(Fetch = true)]
		public ICommand CommandAdd { get; }
		[Remote(Fetch = true)]
		public ICommand CommandRemove { get; }
		[Remote(Fetch = true)]
		public ICommand CommandSend { get; }
		[Remote(Fetch = true)]
		public bool KeineTeilnahme { get; set; }

		public AnwendertreffenViewModel(ViewModel owner, RedirectionArgs redirectionArgs, ItemPersistenceService<BasisItemContext> persistenceService)
			: base(owner)
		{
			var context = persistenceService.CreateContext(this);

			this.IsSaarbruecken = context.Schule.IsSaarbruecken ?? false;

			// This default stays when the download fails with a 404, so a missing CSV means every
			// place is free.
			PlaetzeFreiCount = PlaetzeGesamt;

			try
			{
				// Rows named "Keiner" are declines, and rows whose IsSaarbruecken text is "True"
				// use no places. For example, a total of 35 with 10 counted rows leaves 25.
				PlaetzeFreiCount = PlaetzeGesamt - LoadRows(context).Count(row => (string)row["Name"] != "Keiner" && (string)row["IsSaarbruecken"] != "True");
			}
			catch (WebException exception)
			{
				var response = exception.Response as HttpWebResponse;
				var isNotFound = exception.Status == WebExceptionStatus.ProtocolError && response != null && response.StatusCode == HttpStatusCode.NotFound;

				// Other web errors show the message and navigate straight to the target. The
				// constructor still goes on to build the commands.
				if (!isNotFound)
				{
					this.Resolve<IDialogService>().ShowMessageBox(exception.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None);
					this.Resolve<UserSessionState>().HasSkipPoll = true;
					this.Resolve<INavigationService>().BrowseTo(redirectionArgs.Target);
				}
			}

			CommandNextPage = new RelayCommand(
				p =>
				{
					this.Resolve<UserSessionState>().HasSkipAnwendertreffen = true;
					this.Resolve<INavigationService>().BrowseTo(redirectionArgs.Target);
				});

			CommandAdd = new RelayCommand(
				p =>
				{
					// Compares against the free count taken at construction. Nothing is rechecked
					// with the server before sending.
					if (Participants.Count < PlaetzeFreiCount)
					{
						Participants.Add(new Participant());
					}
					else
					{
						Resolve<IDialogService>().ShowMessageBox("Keine weiteren freien Plätze mehr verfügbar.", "Hinweis", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.None, MessageBoxOptions.None);
					}
				});

			CommandRemove = new RelayCommand(
				p =>
				{
					// An argument that is not a Participant in the list leaves the list unchanged,
					// because Remove then returns false.
					Participants.Remove(p as Participant);
				});

			CommandSend = new RelayCommand(
				p =>
				{
					try
					{
						// A decline ignores any entered participants and posts one row named
						// "Keiner", which the free-place count later excludes.
						if (KeineTeilnahme)
						{
							SendParticipant(context, new Participant() { Name = "Keiner", Vorname = string.Empty, Rolle = string.Empty });
							Resolve<IDialogService>().ShowMessageBox("Ihre Absage wurde erfolgreich übermittelt.", "Hinweis", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.None, MessageBoxOptions.None);

							Resolve<UserSessionState>().HasSkipAnwendertreffen = true;
							Resolve<INavigationService>().BrowseTo(redirectionArgs.Target);
						}
						else
						{
							// Checks run in order: at least one entry, then Name and Vorname on
							// all entries, then Email on all entries. The first failing check
							// shows a hint and sends nothing.
							if (Participants.Count > 0)
							{
								if (Participants.All(pa => !string.IsNullOrWhiteSpace(pa.Name) && !string.IsNullOrWhiteSpace(pa.Vorname)))
								{
									if (Participants.All(pa => !string.IsNullOrWhiteSpace(pa.Email)))
									{
										// Posts one request per participant. If a later post
										// fails, earlier ones are already sent, and the catch only
										// reports the error while the page stays open.
										foreach (var participant in Participants)
										{
											SendParticipant(context, participant);
										}

										Resolve<IDialogService>().ShowMessageBox("Ihre Anmeldung wurde erfolgreich übermittelt.", "Hinweis", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.None, MessageBoxOptions.None);

										Resolve<UserSessionState>().HasSkipAnwendertreffen = true;
										Resolve<INavigationService>().BrowseTo(redirectionArgs.Target);
									}
									else
									{
										Resolve<IDialogService>().ShowMessageBox("Bitte geben Sie für jeden Teilnehmer eine gültige E-Mail Adresse an, um eine Bestätigung zu erhalten. Sie können bei jedem Teilnehmer auch die gleiche E-Mail Adresse angeben.", "Hinweis", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.None, MessageBoxOptions.None);
									}
								}
								else
								{
									Resolve<IDialogService>().ShowMessageBox("Bitte füllen Sie bei allen Teilnehmern mindestens den Namen und Vornamen aus.", "Hinweis", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.None, MessageBoxOptions.None);
								}
							}
							else
							{
								Resolve<IDialogService>().ShowMessageBox("Bitte fügen Sie mindestens einen Teilnehmer hinzu oder klicken Sie die Nicht-Teilnahme an.", "Hinweis", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.None, MessageBoxOptions.None);
							}
						}
					}
					catch (WebException exception)
					{
						// Catches only WebException. On send failure the skip flag stays unset and
						// no navigation happens.
						Resolve<IDialogService>().ShowMessageBox(exception.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None);
					}
				});
		}

		/// <summary>
		/// Posts one form-encoded row. The text fields are escaped, with null Rolle or Email
		/// becoming empty, and IsSaarbruecken, LaufendesSchuljahr and Essen are formatted as they
		/// are.
		/// </summary>
		private static void SendParticipant(BasisItemContext context, Participant participant)
		{
			var webRequest = WebHelper.WebRequestFactory.CreateWebRequest("https://data.school-reports.example/scripts/anwendertreffen.php");
			webRequest.Method = "POST";
			webRequest.ContentType = "application/x-www-form-urlencoded";

			string query = string.Format
				(
					"serial={0}&schule={1}&isSaarbruecken={2}&schuljahr={3}&name={4}&vorname={5}&rolle={6}&email={7}&essen={8}",
					Uri.EscapeDataString(context.Schule.Serial),
					Uri.EscapeDataString(context.Schule.Lizenznehmer),
					context.Schule.IsSaarbruecken ?? false,
					context.Schule.LaufendesSchuljahr,
					Uri.EscapeDataString(participant.Name),
					Uri.EscapeDataString(participant.Vorname),
					Uri.EscapeDataString((participant.Rolle ?? string.Empty)),
					Uri.EscapeDataString((participant.Email ?? string.Empty)),
					participant.Essen
				);
			webRequest.ContentLength = query.Length;

			using (var writer = new StreamWriter(webRequest.GetRequestStream()))
			{
				writer.Write(query);
			}

			// GetResponse completes the request and raises HTTP errors as WebException. The
			// response body is discarded.
			using (webRequest.GetResponse())
			{
			}
		}

		/// <summary>
		/// Downloads the CSV as UTF-8 and parses it with a header row, semicolon separators,
		/// double-quote text qualifiers and trimmed values. Web errors propagate to the callers,
		/// which handle WebException themselves.
		/// </summary>
		public static IEnumerable<DataRow> LoadRows(BasisItemContext context)
		{
			using (var webClient = WebHelper.WebRequestFactory.CreateWebClient())
			{
				webClient.Encoding = Encoding.UTF8;

				using (var reader = new StringReader(webClient.DownloadString("https://data.school-reports.example/scripts/anwendertreffen.csv")))
				{
					using (var parser = new GenericParserAdapter())
					{
						parser.SetDataSource(reader);
						parser.FirstRowHasHeader = true;
						parser.TrimResults = true;
						parser.ColumnDelimiter = ';';
						parser.TextQualifier = '"';

						// Copies the rows into an array before the parser, reader and client are
						// disposed. Callers index the columns by header name.
						return parser.GetDataTable().Rows.Cast<DataRow>().ToArray();
					}
				}
			}
		}
	}
}
