/*
 * Copies the status and error text of an Update object into store-backed properties. Both values
 * are read once in the constructor. Each change event then posts a refresh onto the
 * synchronization context captured there. Dispose removes both handlers before disposing the base.
 */
using System;
using System.Threading;
using RenriNex.ValreRix.Basismodul;
using RenriNex.ViewModels;
using static RenriNex.ValreRix.Basismodul.Update;

namespace RenriNex.ValreRix.Administration
{
	public class UpdateViewModel : ViewViewModel
	{
		readonly RenriNex.ValreRix.Basismodul.Update update;
		readonly SynchronizationContext syncContext;

		public UpdateViewModel(ViewModel owner, Update update)
			: base(owner)
		{
			this.update = update;
			// Captured on the constructing thread so that later refreshes from change events are
			// posted back to this context.
			this.syncContext = SynchronizationContext.Current;
			UpdateStatus();
			UpdateFehlertext();
			update.StatusChanged += update_StatusChanged;
			update.FehlertextChanged += Update_FehlertextChanged;
		}

		public override void Dispose()
		{
			// Unsubscribing stops the Update from keeping this view model alive and from calling
			// it after disposal.
			update.StatusChanged -= update_StatusChanged;
			update.FehlertextChanged -= Update_FehlertextChanged;
			base.Dispose();
		}

		public string CurrentVersion
		{
			get { return update.CurrentVersion; }
		}

		public State Status
		{
			get { return Store.Get(() => Status); }
			set { Store.Set(() => Status, value); }
		}

		public string Fehlertext
		{
			get { return Store.Get(() => Fehlertext); }
			set { Store.Set(() => Fehlertext, value); }
		}

		void update_StatusChanged(object sender, EventArgs e)
		{
			SynchronizationContextHelper.BeginInvoke(syncContext, () => UpdateStatus());
		}

		void Update_FehlertextChanged(object sender, EventArgs e)
		{
			SynchronizationContextHelper.BeginInvoke(syncContext, () => UpdateFehlertext());
		}

		void UpdateStatus()
		{
			Status = update.Status;
		}

		void UpdateFehlertext()
		{
			Fehlertext = update.Fehlertext;
		}
	}
}
