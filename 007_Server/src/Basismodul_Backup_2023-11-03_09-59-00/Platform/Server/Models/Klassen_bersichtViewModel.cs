/*
 * Builds the server-side class overview for the current school year. The constructor runs one
 * read-committed transaction that loads the year's classes with teacher and photo. In the same
 * transaction it counts current pupil movements per class, and movements without a class per
 * Klassenstufe, both current and departed. It writes these counts into the entities with Override
 * and groups the classes into one Klasseneinteilung per Klassenstufe. The remote properties then
 * read from that dictionary: the Bewerber stage, the four stages with values 1 to 4, and a
 * previous-year Ehemalige view. A link section lists only the actions the user's ACL flags allow.
 */
namespace RenriNex.ValreRix.Basismodul
{
	using RenriNex.Entities;
	using RenriNex.ValreRix.Platform;
	using RenriNex.Remoting.Server;
	using RenriNex.ViewModels.Server;
	using RenriNex.ViewModels;
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;

	public class KlassenübersichtViewModel : PlatformViewModel, IRemoteFetchHint
	{
		private readonly BasisItemContext context;
		private readonly Action actionWeiterführenRückgängig;
		private readonly IEnumerable<Klasse> klassen;
		/// <summary>
		/// Filled with one entry per value of Klassenstufe.All in the constructor, so the indexers
		/// in the constructor, Bewerber and Stufen find their keys.
		/// </summary>
		private readonly Dictionary<Klassenstufe, Klasseneinteilung> klasseneinteilungen;

		public KlassenübersichtViewModel(ViewModel owner, BasisItemContext context, System.Action actionWeiterführenRückgängig)
			: base(owner, context)
		{
			this.klasseneinteilungen = new Dictionary<Klassenstufe, Klasseneinteilung>();
			this.context = context;
			this.actionWeiterführenRückgängig = actionWeiterführenRückgängig;
			using (var tx = context.BeginTransaction(IsolationLevel.ReadCommitted))
			{
				// Teacher and photo are fetched eagerly and the list is built inside the
				// transaction, so later reads of the classes need no open transaction.
				this.klassen = (from k in tx.QueryKlassenDesSchuljahres().Fetch(k => k.Klassenlehrer).ThenFetch(l => l.FotoBitmap) select k).ToList();
				// Movements without a class are left out here; the two queries below count them
				// per stage instead.
				var gruppenKlasse = from bew in tx.QuerySchülerBewegungenAktuellDesSchuljahres() where bew.Klasse != null group bew by bew.Klasse.Id into x select x;
				var groupsKlasse = gruppenKlasse.Select(x => new { Id = x.Key, Count = x.Count() }).ToList();
				var y = from bew in tx.QuerySchülerBewegungenAktuellDesSchuljahres() where bew.Klasse == null group bew by bew.KlassenstufeWennKlasseNull into x select x;
				var groupsKlassenstufeJahrgangübergreifend = y.Select(x => new { Klassenstufe = x.Key, Count = x.Count() }).ToList();
				var z = from bew in tx.QuerySchülerBewegungenAbgegangenDesSchuljahres() where bew.Klasse == null group bew by bew.KlassenstufeWennKlasseNull into x select x;
				var groupsKlassenstufeAbgegangenJahrgangübergreifend = z.Select(x => new { Klassenstufe = x.Key, Count = x.Count() }).ToList();
				foreach (var klasse in this.klassen)
				{
					// The grouping only yields classes that have at least one movement, so every
					// class is first set to 0 and classes missing from it still show a count.
					klasse.SchülerBewegungenAktuell.Override(0);
				}
				foreach (var group in groupsKlasse)
				{
					// First throws if no loaded class has the grouped id.
					this.klassen.First(k => k.Id == group.Id).SchülerBewegungenAktuell.Override(group.Count);
				}
				foreach (var stufe in Klassenstufe.All)
				{
					// Add throws if Klassenstufe.All contains the same stage twice.
					this.klasseneinteilungen.Add(stufe, new Klasseneinteilung(context, stufe, null));
					// Each stage gets only the already loaded classes whose Stufe matches it, so
					// this runs no further query.
					this.klasseneinteilungen[stufe].Klassen.Override(this.klassen.Where(klasse => klasse.Stufe == stufe).ToList());
					this.klasseneinteilungen[stufe].KlassenloseSchülerBewegungenAktuell.Override(0);
					this.klasseneinteilungen[stufe].KlassenloseSchülerBewegungenAbgegangen.Override(0);
				}
				foreach (var group in groupsKlassenstufeJahrgangübergreifend)
				{
					// The indexer throws KeyNotFoundException if a grouping key is not in
					// Klassenstufe.All.
					this.klasseneinteilungen[group.Klassenstufe].KlassenloseSchülerBewegungenAktuell.Override(group.Count);
				}
				foreach (var group in groupsKlassenstufeAbgegangenJahrgangübergreifend)
				{
					this.klasseneinteilungen[group.Klassenstufe].KlassenloseSchülerBewegungenAbgegangen.Override(group.Count);
				}
			}
		}

		/// <summary>
		/// Tells the remoting layer which members to fetch along with this model: User, Stufen and
		/// LinkSection.
		/// </summary>
		public void EnumRemoteFetchPaths(RemoteFetchPathCollection remoteFetchPaths)
		{
			remoteFetchPaths.Add("User");
			remoteFetchPaths.Add("Stufen?[]");
			remoteFetchPaths.Add("LinkSection");
		}

		[Remote(Fetch = true)]
		public KlasseneinteilungViewModel Bewerber
		{
			get { return Store.GetViewModel(() => Bewerber, () => this.klasseneinteilungen[Klassenstufe.Bewerber]); }
		}

		[Remote(Fetch = true)]
		public ViewModelCollection Stufen
		{
			get
			{
				return Store.GetViewModel(() => Stufen, () =>
				{
					var liste = new List<Klasseneinteilung>();
					// Only the Klassenstufe values 1 to 4 are cast here; Bewerber is exposed
					// separately.
					for (var i = 1; i <= 4; ++i)
					{
						liste.Add(this.klasseneinteilungen[(Klassenstufe) i]);
					}						
					// The final order comes from Klasseneinteilung's own comparison, not from the
					// loop order.
					liste.Sort();
					return liste;
				});
			}
		}

		public KlasseneinteilungViewModel Ehemalige
		{
			get
			{
				return Store.GetConst(
					() => Ehemalige,
					() =>
						{
							var context = Resolve<BasisItemContext>();
							// Uses the previous school year: if LaufendesSchuljahr.Value is N, the
							// division is built for N - 1 at stage Vier.
							return new KlasseneinteilungViewModel(this, new Klasseneinteilung(context, Klassenstufe.Vier, context.Schule.LaufendesSchuljahr.Value - 1));
						});
			}
		}

		[Remote]
		public System.Windows.Input.ICommand CommandErfassen
		{
			get { return Store.GetCommand(() => CommandErfassen, () => NavigationContext.BrowseTo<NeuerSchülerWorkflow>(new ItemReferenceArgs())); }
		}

		public User User
		{
			get { return Resolve<UserSessionState>().User; }
		}

		[Remote]
		public RenriNex.ViewModels.LinkSectionModel LinkSection
		{
			get
			{
				return Store.GetConst(() => LinkSection, () =>
				{
					var linkSection = new LinkSectionModel(this);
					// Each link is added only when its ACL flag compares equal to true.
					if (User.AclSchuelerEinteilen == true)
						linkSection.Add(new LinkModel(this, "Klasse hinzufügen", () => NavigationContext.BrowseTo<NeueKlasseWorkflow>()));
					if (User.AclSchuelerVersetzen == true)
						linkSection.Add(new LinkModel(this, "Alle Schüler in die nächste Klasse versetzen / nicht versetzen", () => NavigationContext.BrowseTo<WeiterführenWorkflow>()));
					// Undo needs both a possible undo and versetzen permission; the action calls
					// back into the owning workflow.
					if (WeiterführenContext.GetCanWeiterführenRückgängig(context))
					{
						if (User.AclSchuelerVersetzen == true)
							linkSection.Add(new LinkModel(this, "Versetzen / nicht versetzen rückgängig machen", () => this.actionWeiterführenRückgängig()));
					}
					if(User.AclSchuelerExportieren == true)
						linkSection.Add(new LinkModel(this, "Schüler aller Klassen für Renvodor Zeugnis exportieren", () =>
						{
							var saveFileModel = new RenriNex.ValreRix.Platform.SaveFileDialogModel(this);
							saveFileModel.ContentType = "application/octet-stream";
							saveFileModel.FileName = "Renvodor-Zeugnis-SchülerDaten.fs2fz";
							// The export runs only when the save dialog returns true; a cancelled
							// dialog writes nothing.
							if (Resolve<RenriNex.ValreRix.Platform.IDialogService>().ShowDialog(saveFileModel) == true)
							{
								using (var tx = context.BeginTransaction(IsolationLevel.ReadCommitted))
								{
									saveFileModel.Content.WriteAllLines(context.ExportFZ(tx));
								}
							}
						}));
					IEnumerable<SchülerBewegung> importierte;
					using (var tx = context.BeginTransaction(IsolationLevel.ReadCommitted))
					{
						// The IsImportiert filter runs in the query, and the Klassenstufe filter
						// runs in memory after the first ToList.
						importierte = tx.QuerySchülerBewegungenAlleDesSchuljahres().Where(bew => bew.IsImportiert == true).ToList().Where(bew => bew.Klassenstufe == Klassenstufe.Bewerber).ToList();
					}
					// The link appears only with import permission and at least one imported
					// Bewerber movement at the time the section is built.
					if (User.AclSchuelerImportieren == true && importierte.Count() > 0)
						linkSection.Add(new LinkModel(this, "Import der Neulinge rückgängig machen", () =>
						{
							if (Resolve<RenriNex.ValreRix.Platform.IDialogService>().ShowMessageBox("Wollen Sie wirklich die importierten Neulinge wieder löschen?", "Löschen der Neulinge", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
							{
								// Works on the list captured when the link section was built, not
								// on a fresh query.
								foreach (var bew in importierte)
								{
									bew.Schüler.Delete();
								}
								// The deletions are saved once, and the new overview then rebuilds
								// every count.
								context.Save();
								NavigationContext.BrowseTo<KlassenübersichtWorkflow>();
							}
						}));
					if (User.AclSchuelerImportieren == true)
						linkSection.Add(new LinkModel(this, "Schüler einlesen", () => Resolve<RenriNex.ValreRix.Platform.INavigationService>().BrowseTo<ImportSchülerWorkflow>()));
					if (User.AclSchuelerAendern == true)
						linkSection.Add(new LinkModel(this, "Schüler wiederaufnehmen", () => Resolve<RenriNex.ValreRix.Platform.INavigationService>().BrowseTo<RückkehrWorkflow>()));
					if (User.AclLlsVerwalten == true)
						linkSection.Add(new LinkModel(this, "Leihen und Lernen Saar", () => NavigationContext.BrowseTo<LLSÜbersichtViewModel>()));
					return linkSection;
				});
			}
		}
	}
}
