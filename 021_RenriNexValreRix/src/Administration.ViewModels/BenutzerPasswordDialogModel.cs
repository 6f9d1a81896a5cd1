/*
 * Dialog model for entering a user name and a password twice, under a caller-supplied title. OnOk
 * checks in order that the name is not blank, that both passwords match and that the password has
 * at least six characters. The first failing check shows an error and base.OnOk is not called;
 * only when all three pass does it run.
 */
using System.Linq.Expressions;
using System.Windows;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Administration
{
	public class BenutzerPasswordDialogModel : DialogModel
	{
		public BenutzerPasswordDialogModel(ViewModel owner, string titel)
			: base(owner)
		{
			this.Titel = titel;
		}

		protected override void OnOk()
		{
			if (string.IsNullOrWhiteSpace(this.TextBoxUserName.Value))
			{
				this.Resolve<IDialogService>().ShowMessageBox(
					"Der Benutzername darf nicht leer sein.",
					"Fehler",
					MessageBoxButton.OK,
					MessageBoxImage.Error);
			}
			else if (this.PasswordBox.Value != this.PasswordBoxW.Value)
			{
				this.Resolve<IDialogService>().ShowMessageBox(
					"Die beiden eingegebenen Passwörter stimmen nicht überein.",
					"Fehler",
					MessageBoxButton.OK,
					MessageBoxImage.Error);
			}
			else if (string.IsNullOrWhiteSpace(this.PasswordBox.Value) || this.PasswordBox.Value.Length < 6)
			{
				this.Resolve<IDialogService>().ShowMessageBox(
					"Das Passwort muss mindestens 6 Zeichen lang sein.",
					"Fehler",
					MessageBoxButton.OK,
					MessageBoxImage.Error);
			}
			else
			{
				base.OnOk();
			}
		}

		public string Titel
		{
			get { return this.Store.Get(() => this.Titel); }
			set { this.Store.Set(() => this.Titel, value); }
		}

		public StringTextBoxModel TextBoxUserName
		{
			get
			{
				// Created once and cached in the Store; user names are limited to 20 characters.
				return this.Store.GetConst(
					() => this.TextBoxUserName,
					() => new StringTextBoxModel(this)
					{
						MaxLength = 20
					});
			}
		}

		public PasswordBoxModel PasswordBox
		{
			get { return this.Store.GetConst(() => this.PasswordBox, () => new PasswordBoxModel(this)); }
		}

		public PasswordBoxModel PasswordBoxW
		{
			get { return this.Store.GetConst(() => this.PasswordBoxW, () => new PasswordBoxModel(this)); }
		}
	}
}
