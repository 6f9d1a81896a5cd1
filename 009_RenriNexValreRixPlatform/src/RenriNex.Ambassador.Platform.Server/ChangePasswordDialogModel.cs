/*
 * Password change dialog with boxes for the old password, the new one and its repetition. Ok runs
 * the checks in order and stops at the first failure with an error box. On success it only sets
 * DialogResult true, and the password itself is not changed here.
 */
using RenriNex.ViewModels;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Platform
{
	public class ChangePasswordDialogModel : DialogModel
	{
		private readonly IUserService userService;

		public ChangePasswordDialogModel(ViewModel owner, IUserService userService)
			: base(owner)
		{
			this.userService = userService;
		}

		protected override void OnOk()
		{
			// A blank old password is rejected before userService is asked.
			if (string.IsNullOrWhiteSpace(PasswordBoxOld.Value) ||
				!userService.IsValid(PasswordBoxOld.Value))
			{
				Resolve<IDialogService>().ShowMessageBox("Das alte Kennwort ist nicht korrekt.", "Fehler", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
				return ;
			}

			// The match check comes before the length check, so two different short entries report
			// a mismatch.
			if (PasswordBox.Value != PasswordBoxW.Value)
			{
				Resolve<IDialogService>().ShowMessageBox("Die beiden eingegebenen Kennwörter stimmen nicht überein.", "Fehler", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
				return ;
			}

			// At least 6 characters: "abc12" (5) fails, and six spaces fail as whitespace, but "
			// abcd" passes.
			if (string.IsNullOrWhiteSpace(PasswordBox.Value) || PasswordBox.Value.Length < 6)
			{
				Resolve<IDialogService>().ShowMessageBox("Das Kennwort muss mindestens 6 Zeichen lang sein.", "Fehler", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
				return ;
			}

			base.OnOk();
		}

		#region ViewModel

		[Remote(Fetch = true)]
		public PasswordBoxModel PasswordBoxOld
		{
			// GetConst creates each box once and keeps it in the Store.
			get { return Store.GetConst(() => PasswordBoxOld, () => new PasswordBoxModel(this)); }
		}

		[Remote(Fetch = true)]
		public PasswordBoxModel PasswordBox
		{
			get { return Store.GetConst(() => PasswordBox, () => new PasswordBoxModel(this)); }
		}

		[Remote(Fetch = true)]
		public PasswordBoxModel PasswordBoxW
		{
			get { return Store.GetConst(() => PasswordBoxW, () => new PasswordBoxModel(this)); }
		}

		#endregion
	}
}
