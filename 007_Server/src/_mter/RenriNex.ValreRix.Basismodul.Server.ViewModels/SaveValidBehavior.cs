/*
 * Save behavior for a ContentViewModel over a BasisItemContext. It validates the owner, raises a
 * cancelable Saving event, saves the context at ReadCommitted and notifies every ISaveAware in the
 * owner's tree. Save defers the write through the owner's Delay and then raises Saved. CanNavigate
 * saves synchronously when the user agrees and does not raise Saved. The owner is cast to
 * IValidatable.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows;
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{

	public class SaveValidBehavior : ISaveBehavior
	{

		#region fields

		private readonly ContentViewModel owner;
		private readonly BasisItemContext context;
		private readonly ItemPersistenceService<BasisItemContext> persistenceService;

		#endregion

		#region constructors

		public SaveValidBehavior(ContentViewModel owner, BasisItemContext context)
		{
			this.owner = owner;
			this.context = context;

			this.persistenceService = owner.Resolve<ItemPersistenceService<BasisItemContext>>();
		}

		#endregion

		#region engine

		public void Save()
		{
			if (owner.CheckValid((IValidatable)owner))
			{
				var e = new CancelEventArgs();
				// A Saving handler can set Cancel to stop the save before anything is written.
				this.OnSaving(e);

				if (e.Cancel == false)
				{
					this.owner.Delay(() =>
					{
						// Saved is raised only after the context has been written, and before the
						// ISaveAware notifications.
						context.Save(IsolationLevel.ReadCommitted);

						this.OnSaved(EventArgs.Empty);

						this.owner.WalkTree<ISaveAware>(x =>
						{
							x.NotifySave();
						});
					});
				}
			}
		}

		public bool CanNavigate(bool checkOnly)
		{
			if (checkOnly)
			{
				// With checkOnly set, the answer comes without a prompt: navigation is allowed
				// only when nothing is dirty.
				return context.IsDirty == false;
			}
			else
			{
				if (context.IsDirty)
				{
					// Yes validates and saves, then allows navigation; No drops the changes and
					// allows it; Cancel or closing the box blocks it.
					var result = owner.Resolve<IDialogService>().ShowMessageBox("Möchten Sie die Änderungen speichern?", "Frage", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
					if (result == MessageBoxResult.Yes)
					{
						// Failed validation or a cancelled Saving event keeps the user on the page
						// without saving.
						if (owner.CheckValid((IValidatable)owner) == false)
							return false;

						var e = new CancelEventArgs();
						this.OnSaving(e);

						if (e.Cancel)
							return false;

						context.Save(IsolationLevel.ReadCommitted);

						this.owner.WalkTree<ISaveAware>(x =>
						{
							x.NotifySave();
						});

						return true;
					}
					else if (result == MessageBoxResult.No)
					{
						return true;
					}
					else
					{
						return false;
					}
				}
				else
				{
					return true;
				}
			}
		}

		#endregion

		#region events

		public event EventHandler<CancelEventArgs> Saving;

		protected virtual void OnSaving(CancelEventArgs e)
		{
			this.Saving.InvokeSafe(this, e);
		}

		public event EventHandler Saved;

		protected virtual void OnSaved(EventArgs e)
		{
			this.Saved.InvokeSafe(this);
		}

		#endregion
	}
}
