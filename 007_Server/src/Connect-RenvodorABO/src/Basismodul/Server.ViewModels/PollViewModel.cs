/*
 * Runs a feature poll. It loads features from a web service, lets the user add up to three
 * entries, and posts each entry with its weight back to the service. The constructor fills Items
 * from the CSV returned by LoadRows. A 404 leaves the list empty, while any other web error shows
 * its message and navigates on. Skipping, a successful send or a failed load set HasSkipPoll and
 * browse to the redirection target. SendItem issues one POST per item, so a failure partway
 * through leaves the earlier items already sent.
 */
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using RenriNex.WebHelper;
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
	[Workflow]
	public class PollViewModel : ViewViewModel
	{
		[Remote(Fetch = true)]
		public ObservableCollection<Item> Items { get; } = new ObservableCollection<Item>();

		public PollViewModel(
			ViewModel owner,
			RedirectionArgs redirectionArgs,
			ItemPersistenceService<BasisItemContext> persistenceService) : base(owner)
		{
			BasisItemContext context = persistenceService.CreateContext(this);

			// Standort Saarbrücken => true
			IsSaarbruecken = context.Schule.IsSaarbruecken == true;

			try
			{
				// Rows are grouped by the Feature column, so a feature listed on several rows
				// yields one read-only Item, which takes its description from the first of those
				// rows.
				foreach (Item feature in LoadRows(context)
					.GroupBy(row => (string)row["Feature"])
					.Select(g => new Item()
					{
						IsReadOnly = true,
						Feature = g.Key,
						Description = (string)g.First()["Beschreibung"]
					})
					.ToArray())
				{
					Items.Add(feature);
				}
			}
			catch (WebException ex)
			{
				// Only a 404 is swallowed, and the poll shows an empty list; any other web error
				// sets HasSkipPoll and leaves the page.
				if (ex.Status == WebExceptionStatus.ProtocolError &&
					ex.Response as HttpWebResponse is HttpWebResponse hr &&
					hr.StatusCode == HttpStatusCode.NotFound)
				{
					// ignorieren
				}
				else
				{
					Resolve<IDialogService>().ShowMessageBox(
						ex.Message,
						"Fehler",
						MessageBoxButton.OK,
						MessageBoxImage.Error);

					Resolve<UserSessionState>().HasSkipPoll = true;
					Resolve<INavigationService>().BrowseTo(redirectionArgs.Target);
				}
			}

			CommandNextPage = new RelayCommand(p =>
			{
				Resolve<UserSessionState>().HasSkipPoll = true;
				Resolve<INavigationService>().BrowseTo(redirectionArgs.Target);
			});

			// Only entries not marked IsReadOnly count toward the limit, so downloaded features
			// never use it up.
			CommandAdd = new RelayCommand(p =>
			{
				// 3 eigene Einträge
				if (Items.Count(i => !i.IsReadOnly) < 3)
				{
					Items.Add(new Item());
				}
				else
				{
					Resolve<IDialogService>().ShowMessageBox(
						"Maximal drei neue Einträge erlaubt.",
						"Hinweis",
						MessageBoxButton.OK,
						MessageBoxImage.Information);
				}
			});

			CommandRemove = new RelayCommand(p =>
			{
				// Only user-added entries are removed; a read-only feature or an argument that is
				// not an Item is ignored.
				if (p is Item item && !item.IsReadOnly)
				{
					Items.Remove(item);
				}
			});

			CommandSend = new RelayCommand(p =>
			{
				try
				{
					// Every entry, downloaded ones included, must have a non-blank Feature before
					// anything is sent.
					if (Items.All(pa => !string.IsNullOrWhiteSpace(pa.Feature)))
					{
						if (KeineTeilnahme)
						{
							// Weight null in allen DatenSaetzen
							foreach (Item item in Items.ToArray())
							{
								// User-added entries are dropped from the list, but the loop runs
								// over a copy, so every item, removed or not, is still sent with a
								// null weight.
								if (!item.IsReadOnly)
								{
									Items.Remove(item);
								}

								item.Weight = null;

								SendItem(context, item);
							}

							Resolve<IDialogService>().ShowMessageBox(
								"Ihre Antwort wurde erfolgreich übermittelt.",
								"Hinweis",
								MessageBoxButton.OK,
								MessageBoxImage.Information);

							Resolve<UserSessionState>().HasSkipPoll = true;
							Resolve<INavigationService>().BrowseTo(redirectionArgs.Target);
						}
						else if (Items.All(it => it.Weight != null))
						{
							// Reached only when every entry has a weight.
							foreach (Item item in Items)
							{
								SendItem(context, item);
							}

							Resolve<IDialogService>().ShowMessageBox(
								"Ihre Gewichtung wurde erfolgreich übermittelt.",
								"Hinweis",
								MessageBoxButton.OK,
								MessageBoxImage.Information);

							Resolve<UserSessionState>().HasSkipPoll = true;
							Resolve<INavigationService>().BrowseTo(redirectionArgs.Target);
						}
						else
						{
							Resolve<IDialogService>().ShowMessageBox(
								"Bitte geben Sie bei allen Einträgen eine Gewichtung an.",
								"Hinweis",
								MessageBoxButton.OK,
								MessageBoxImage.Information);
						}
					}
					else
					{
						Resolve<IDialogService>().ShowMessageBox(
							"Bitte füllen Sie bei allen Einträgen mindestens den Funktionsnamen aus.",
							"Hinweis",
							MessageBoxButton.OK,
							MessageBoxImage.Information);
					}
				}
				catch (WebException ex)
				{
					Resolve<IDialogService>().ShowMessageBox(
						ex.Message,
						"Fehler",
						MessageBoxButton.OK,
						MessageBoxImage.Error);
				}
			});
		}

		/// <summary>
		/// Posts one item as a url-encoded form. A null Weight formats as an empty value and the
		/// bool as True or False. GetResponse throws a WebException for a failed request, which
		/// CommandSend catches; the response body is not read.
		/// </summary>
		static void SendItem(BasisItemContext context, Item item)
		{
			HttpWebRequest request = WebRequestFactory.CreateWebRequest(@"https://data.poll-service.example/scripts/poll.php");
			request.Method = "POST";
			request.ContentType = "application/x-www-form-urlencoded";

			string postData = string.Format(
				"serial={0}&schule={1}&isSaarbruecken={2}&schuljahr={3}&feature={4}&description={5}&weight={6}",
				Uri.EscapeDataString(context.Schule.Serial),
				Uri.EscapeDataString(context.Schule.Lizenznehmer),
				context.Schule.IsSaarbruecken == true,
				context.Schule.LaufendesSchuljahr,
				Uri.EscapeDataString(item.Feature),
				Uri.EscapeDataString(item.Description ?? string.Empty),
				item.Weight);
			request.ContentLength = postData.Length;

			using (StreamWriter requestWriter = new StreamWriter(request.GetRequestStream()))
			{
				requestWriter.Write(postData);
			}

			using (request.GetResponse())
			{
			}
		}

		/// <summary>
		/// Downloads the CSV as UTF-8 and parses it with a header row, semicolon delimiters and
		/// double-quote qualifiers. The header must supply the Feature and Beschreibung columns
		/// that the constructor reads.
		/// </summary>
		public static IEnumerable<DataRow> LoadRows(BasisItemContext context)
		{
			// Laden der Funktionen aus Netz
			using (WebClient webClient = WebRequestFactory.CreateWebClient())
			{
				webClient.Encoding = Encoding.UTF8;
				using (StringReader sr = new StringReader(webClient.DownloadString(@"https://data.poll-service.example/scripts/poll.csv")))
				using (GenericParserAdapter parser = new GenericParserAdapter())
				{
					parser.SetDataSource(sr);
					parser.FirstRowHasHeader = true;
					parser.TrimResults = true;
					parser.ColumnDelimiter = ';';
					parser.TextQualifier = '"';

					// ToArray materialises the rows before the parser and reader are disposed.
					return parser.GetDataTable().Rows.Cast<DataRow>().ToArray();
				}
			}
		}

		[Remote(Fetch = true)]
		public bool IsSaarbruecken { get; }

		[Remote(Fetch = true)]
		public ICommand CommandNextPage { get; }

		[Remote(Fetch = true)]
		public ICommand CommandAdd { get; }

		[Remote(Fetch = true)]
		public ICommand CommandRemove { get; }

		[Remote(Fetch = true)]
		public ICommand CommandSend { get; }

		[Remote(Fetch = true)]
		public bool KeineTeilnahme { get; set; } = false;

		/// <summary>
		/// IsReadOnly marks downloaded features. User-added items keep the default false and empty
		/// strings, so their Feature must be filled in before sending.
		/// </summary>
		public class Item
		{
			[Remote(Fetch = true)]
			public bool IsReadOnly { get; set; } = false;

			[Remote(Fetch = true)]
			public int? Weight { get; set; }

			[Remote(Fetch = true)]
			public string Feature { get; set; } = string.Empty;

			[Remote(Fetch = true)]
			public string Description { get; set; } = string.Empty;
		}
	}
}
