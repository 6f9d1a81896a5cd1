/*
 * Base class for dialogs. DialogResult becomes true on Ok and false on Cancel, and it can also be
 * set directly. Each dialog has its own DialogService registered in its container, so dialogs and
 * message boxes raised from inside it go through that service.
 */
using System.Windows.Input;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Platform
{
	public class DialogModel : ViewViewModel, IDialogModel
	{
		private readonly IDialogService dialogService;

		public DialogModel(ViewModel owner)
			: base(owner)
		{
			this.dialogService = new DialogService(this);
			RegisterInstance<IDialogService>(this.dialogService);
		}


		[Remote(Fetch = true)]
		public IDialogService DialogService
		{
			get { return this.dialogService; }
		}

		public bool? DialogResult
		{
			get { return Store.Get(() => DialogResult); }
			set { Store.Set(() => DialogResult, value); }
		}

		[Remote(Fetch = true)]
		public ICommand CommandOk
		{
			get { return Store.GetCommand(() => CommandOk, () => OnOk()); }
		}

		[Remote(Fetch = true)]
		public ICommand CommandCancel
		{
			get { return Store.GetCommand(() => CommandCancel, () => OnCancel()); }
		}

		/// <summary>
		/// Subclasses override this to validate, and return without setting DialogResult to keep
		/// the dialog open.
		/// </summary>
		protected virtual void OnOk()
		{
			DialogResult = true;
		}

		protected virtual void OnCancel()
		{
			DialogResult = false;
		}
	}
}
