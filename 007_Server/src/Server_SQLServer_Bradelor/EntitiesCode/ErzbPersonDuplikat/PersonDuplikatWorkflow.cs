/*
 * Drives the duplicate merge. It loads every ErzbPerson with its address and all three Schüler
 * link collections, then deletes and saves those linked to no Schüler and queues the groups of
 * duplicates. Next shows the next group in an ErzbPersonDuplikatViewModel, which calls Next after
 * a merge or a skip and Close to leave. When the queue is empty, the user is told and the next
 * page is browsed.
 */
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using log4net;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Xaml;

namespace RenriNex.ValreRix.Basismodul
{
	[WorkflowAttribute(typeof(ItemContextWorkflow<>), typeof(PageWorkflow<>))]
	[System.ComponentModel.DisplayName("Duplikate zusammenführen")]
	public class ErzbPersonDuplikatWorkflow : ContentViewModel
	{
		private readonly IEnumerable<ErzbPerson> erzbPersonen;
		private readonly Queue<IEnumerable<ErzbPerson>> groups = new Queue<IEnumerable<ErzbPerson>>();

		public ErzbPersonDuplikatWorkflow(ViewModel owner)
			: base(owner)
		{
			BasisItemContext context = Resolve<BasisItemContext>();
			using (var transaction = context.BeginTransaction(IsolationLevel.ReadCommitted))
			{
				// Eager load
				erzbPersonen = transaction.Query<ErzbPerson>()
					.Fetch(e => e.Adresse)
					.FetchMany(e => e.SchülersAlsMutter)
					.ToArray();
				// The results of these two queries are not kept; they run only for their fetch of
				// the Vater and Sonstige collections.
				transaction.Query<ErzbPerson>()
					.FetchMany(e => e.SchülersAlsVater)
					.ToArray();
				transaction.Query<ErzbPerson>()
					.FetchMany(e => e.SchülersAlsSonstige)
					.ToArray();
			}

			// Deleted orphans stay in erzbPersonen, but GroupByDuplikat filters them out again
			// through WhereNotVerwaist.
			int countVerwaist = 0;
			foreach (var g in erzbPersonen.WhereVerwaist())
			{
				countVerwaist++;
				log.Info("Verwaiste sorgeberechtigte Person gelöscht: " + g.Vollname);
				g.Delete();
			}
			if (countVerwaist > 0)
			{
				context.Save(IsolationLevel.ReadCommitted);
				Resolve<IDialogService>().ShowMessageBox("Verwaiste Eltern-Datensätze wurden gelöscht.");
			}

			foreach (var grp in erzbPersonen.GroupByDuplikat())
			{
				groups.Enqueue(grp);
			}

			// With nothing to show, the message and navigation are deferred through Delay rather
			// than run inside the constructor.
			if (groups.Count == 0)
			{
				// Prozess asynchron abbrechen.
				this.Delay(() =>
				{
					Resolve<IDialogService>().ShowMessageBox("Es wurden keine Duplikate gefunden.");
					Resolve<IGraphEdges>().BrowseNextPage();
				});
			}
			else
			{
				Next();
			}
		}

		private static readonly ILog log = LogManager.GetLogger(typeof(ErzbPersonDuplikatWorkflow));

		public void Next()
		{
			if (groups.Count > 0)
			{
				this.Content = new ErzbPersonDuplikatViewModel(this, groups.Dequeue());
			}
			else
			{
				Resolve<IDialogService>().ShowMessageBox("Es wurden keine weiteren Duplikate gefunden.");
				Resolve<IGraphEdges>().BrowseNextPage();
			}
		}

		public void Close()
		{
			Resolve<IGraphEdges>().BrowseNextPage();
		}
	}
}
