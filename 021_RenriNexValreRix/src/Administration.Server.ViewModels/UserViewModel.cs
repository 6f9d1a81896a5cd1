using System.Collections.Generic;
using System.Windows.Input;
using RenriNex.Entities;
using RenriNex.ValreRix.Basismodul;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Administration
{
	/// <summary>
	/// Ein Benutzer in der Benutzerübersicht: Passwort ändern, löschen und die Schulen (Mandanten), denen er angehört.
	/// </summary>
	[ModelTypeAttribute(typeof(User))]
	public class UserViewModel : ModelViewModel
	{
		private readonly User user;

		public UserViewModel(ViewModel owner, User user)
			: base(owner, user, new ValueViewModelFactory())
		{
			this.user = user;
		}

		public UserMandantIndexer Mandanten
		{
			get
			{
				return this.Store.GetConst(
					() => this.Mandanten,
					() => new UserMandantIndexer(this.user, this.Resolve<IEnumerable<Schule>>()));
			}
		}

		public ICommand CommandChangePassword
		{
			get
			{
				return this.Store.GetCommand(
					() => this.CommandChangePassword,
					() =>
					{
						var dialogModel = new BenutzerPasswordDialogModel(this, "Passwort ändern");
						dialogModel.TextBoxUserName.Value = this.user.UserName;

						if (this.Resolve<IDialogService>().ShowDialog(dialogModel) == true)
						{
							this.user.Password = dialogModel.PasswordBox.Value;
						}
					});
			}
		}

		public ICommand CommandDelete
		{
			get
			{
				return this.Store.GetCommand(
					() => this.CommandDelete,
					() =>
					{
						if (this.Resolve<IDialogService>().ShowDialog(
							new BestätigungDialogModel(this, $"Möchten Sie den Benutzer {this.user.UserName} wirklich löschen?")) == true)
						{
							this.Resolve<ItemCollection<User>>().Remove(this.user);
							this.user.Delete();
						}
					});
			}
		}
	}
}
