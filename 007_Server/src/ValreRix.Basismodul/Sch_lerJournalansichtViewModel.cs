/*
 * Loads a pupil for the journal view and shows their journal entries. The fetcher queries the
 * pupil with address, photo and journal entries, then loads the attachments linked to that pupil
 * along with their data, all in the same transaction. The view model lists the entries newest
 * first and can add a text note or a file attachment to the pupil's journal.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Data;
using RenriNex.ViewModels;
using RenriNex.Entities;
using System.Windows;
using System.Windows.Input;
using RenriNex.ValreRix.Platform;
using System.IO;

namespace RenriNex.ValreRix.Basismodul
{
	public class SchülerJournalansichtFetcher : IItemFetcher
	{
		public ItemBase Fetch(ItemContextTransaction<BasisItemContext> tx, ItemReference reference)
		{
			// ToList runs the query and FirstOrDefault picks in memory; an unknown Id yields null,
			// and Fetch returns null.
			var schüler = tx.Query<Schüler>()
				.Where(s => s.Id == reference.Id)
				.Fetch(s => s.Adresse)
				.Fetch(s => s.FotoBitmap)
				.FetchMany(s => s.Journaleinträge)
				.ToList()
				.FirstOrDefault();

			if (schüler == null) { return null; }

			var anhänge = tx.Query<Anhang>()
				.Where(a => a.Personen.Contains(schüler))
				.Fetch(a => a.AnhangDaten)
				.ToList();

			return schüler;
		}
	}

	[Workflow(
		typeof(AclWorkflow<>), 
		typeof(ItemContextWorkflow<>),
		typeof(RenriNex.ValreRix.Platform.PageWorkflow<>),
		typeof(SaveWorkflow<>), 
		typeof(SaveFooterWorkflow<>),
		typeof(ItemansichtWorkflow<>))]
	[AclWorkflow("SchuelerLesen")]
	[Itemansicht(Fetcher = typeof(SchülerJournalansichtFetcher))]
	[System.ComponentModel.DisplayName("Schüler Journal")]
	public class SchülerJournalansichtViewModel : BasismodulViewModel
	{
		private readonly Schüler schüler;

		public SchülerJournalansichtViewModel(ViewModel owner, Schüler schüler) 
			: base(owner, schüler)
		{
			this.schüler = schüler;
		}

		public ViewModelCollection Journaleinträge
		{
			get
			{
				return Store.GetConst(() => Journaleinträge,
					() =>
					{
						// Entries are sorted by CreationTime, newest first.
						return new ViewModelCollection<Journaleintrag>(this, schüler.Journaleinträge,
							einträge => einträge.OrderByDescending(e => e.CreationTime));
					});
			}
		}
		public Visibility VisibilityNeu
		{
			get { return Visibility.Collapsed; }
		}
		public ICommand CommandAddTextnotiz
		{
			get
			{
				return Store.GetCommand(() => CommandAddTextnotiz,
					() =>
					{
						// Each new entry is stamped with the current local time so it sorts to the
						// top; nothing is saved here.
						var textnotiz = schüler.Context.Create<Textnotiz>();
						textnotiz.CreationTime = DateTime.Now;
						
						schüler.Journaleinträge.Add(textnotiz);
					});
			}
		}
		public ICommand CommandAddAnhang
		{
			get
			{
				return Store.GetCommand(() => CommandAddAnhang, () =>
				{
					// We need to use a workflow related dialog service to show File Dialogs
					var fileDialog = new OpenFileDialogModel(this);

					// A cancelled file dialog adds nothing.
					if (Resolve<IDialogService>().ShowDialog(fileDialog) == true)
					{
						var anhang = schüler.Context.Create<Anhang>();
						// For a file named "Zeugnis.pdf", FileType becomes ".pdf" with the dot and
						// Titel becomes "Zeugnis", passed through Truncate(50).
						anhang.FileType = Path.GetExtension(fileDialog.FileName);
						anhang.Titel = Path.GetFileNameWithoutExtension(fileDialog.FileName).Truncate(50);
						anhang.Blob.SetBlob(fileDialog.Content.ReadAllBytes());
						anhang.CreationTime = DateTime.Now;

						schüler.Journaleinträge.Add(anhang);
					}
				});
			}
		}
	}
}
