/*
 * Lists the Arzt records together with the Schüler records that point to them, deletes every Arzt
 * that no Schüler references, and merges selected Arzt records into one new record. The
 * constructor reads both kinds of record in one read-committed transaction and wraps each Arzt in
 * a selectable item. It then deletes and saves the orphans and builds the merge command. Each
 * Arzt's Deleted event removes its item from ärzte, so deletions during the purge or a merge keep
 * the list in step.
 */
using System;
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace RenriNex.ValreRix.Basismodul
{
	[Workflow(
		typeof(AclWorkflow<>),
		typeof(ItemContextWorkflow<>),
		typeof(PageWorkflow<>),
		typeof(SaveWorkflow<>),
		typeof(SaveFooterWorkflow<>))]
	[AclWorkflow("SchuleAendern")]
	[DisplayName("Ärzteübersicht")]
	public class ArztÜbersichtViewModel : ViewModel
	{
		readonly BasisItemContext context;

		readonly ObservableCollection<SelectableViewModel<ArztViewModel>> ärzte;
		readonly IObservableView<SelectableViewModel<ArztViewModel>> view;
		/// <summary>
		/// Holds only Schüler with a non-null Arzt. Every ArztViewModel and the merge share this
		/// snapshot, so a Schüler added after construction is not moved by a merge.
		/// </summary>
		readonly Schüler[] schülers;

		public ArztÜbersichtViewModel(ViewModel owner, BasisItemContext context, IDialogService dialogService)
			: base(owner)
		{
			this.context = context;

			// Lösche Ärzte ohne Schüler

			using (ItemContextTransaction<BasisItemContext> trans = context.BeginTransaction(IsolationLevel.ReadCommitted))
			{
				schülers = trans.Query<Schüler>().Where(k => k.Arzt != null).ToArray();

				ärzte = new ObservableCollection<SelectableViewModel<ArztViewModel>>(
					trans.Query<Arzt>().ToList().Select(k =>
					{
						SelectableViewModel<ArztViewModel> viewModel = new SelectableViewModel<ArztViewModel>(
							this,
							new ArztViewModel(this, k, schülers),
							false);

						// Removes the item when its Arzt is deleted, which happens both to orphans
						// below and to the source records of a merge.
						k.Deleted += (sender, e) => ärzte.Remove(viewModel);

						return viewModel;
					}));

				view = ärzte.ToView(ks => ks.OrderBy(k => k.Item.Arzt.Name1));
			}

			int deleted = 0;
			// ToArray copies the list first, because each Delete fires the handler above, which
			// removes from ärzte while the query would still be enumerating it.
			foreach (Arzt arzt in ärzte
				.Select(sel => sel.Item)
				.Where(v => v.SchülerCount == 0)
				.Select(v => v.Arzt)
				.ToArray())
			{
				deleted++;
				arzt.Delete();
			}

			if (deleted > 0)
			{
				context.Save(IsolationLevel.ReadCommitted);

				dialogService.ShowMessageBox(
					"Verwaiste Ärztedatensätze wurden gelöscht.",
					"Hinweis",
					MessageBoxButton.OK,
					MessageBoxImage.Information);
			}

			commandZusammenführen = new RelayCommand(p =>
			{
				Arzt[] merge = ärzte
					.Where(sel => sel.IsSelected)
					.Select(sel => sel.Item.Arzt)
					.OrderBy(a => a.Name1)
					.ToArray();

				// A merge needs at least two selected entries; with one or none the command does
				// nothing.
				if (merge.Length > 1)
				{
					Arzt mergedArzt = context.Create<Arzt>();
					// Arzt neuer Datensatz, Name aus erstem übernehmen
					mergedArzt.Deleted += (sender, e) => ärzte.Remove(ärzte.FirstOrDefault(ä => ä.Item.Model == mergedArzt));
					mergedArzt.Name1 = merge[0].Name1;
					string[] propNames = new[]{"TelefonGeschaeftlich", "Strasse", "PLZ", "Ort"};
					for (int j = 0; j < propNames.Length; j++)
					{
						string propName = propNames[j];

						// GroupBy keeps groups in order of first appearance, so this picks the
						// first non-null value in Name1 order. For example, Ort values null, "B",
						// "A" give "B".
						var grpAdresse = merge
							.Select(a => a.Adresse[propName])
							.Where(val => val != null)
							.GroupBy(val => val)
							.FirstOrDefault();

						if(grpAdresse != null)
						{
							mergedArzt.Adresse[propName] = grpAdresse.FirstOrDefault();
						}
					}

					foreach (Arzt a in merge)// Für jeden Arzt: alle Schüler mergen und den alten Arzt löschen
					{
						foreach (Schüler schüler in schülers.Where(s => s.Arzt == a))
						{
							schüler.Arzt = mergedArzt;
						}
						a.Delete();
					}
					
					ärzte.Add(new SelectableViewModel<ArztViewModel>(this, new ArztViewModel(this, mergedArzt, schülers), false));
				}				
			});
		}

		public IEnumerable<SelectableViewModel<ArztViewModel>> Ärzte { get { return view; } }

		readonly ICommand commandZusammenführen;
		public ICommand CommandZusammenführen { get { return commandZusammenführen; } }
	}
}
