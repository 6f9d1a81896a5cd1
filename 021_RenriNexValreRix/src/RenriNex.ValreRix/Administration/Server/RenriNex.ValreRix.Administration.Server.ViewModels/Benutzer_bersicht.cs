/*
 * Builds the user administration view. The constructor loads all schools and users in one
 * read-committed transaction. A command adds a new user through a password dialog, and a save
 * command commits the resolved BasisItemContext. The users are held in an ItemCollection bound to
 * that same context, so users added by the command are written by the save. The remote fetch hints
 * list which user and school properties the client reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using RenriNex.Entities;
using RenriNex.Entities.Queryable;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using System.Data;
using RenriNex.ViewModels;
using RenriNex.ValreRix.Basismodul;

namespace RenriNex.ValreRix.Administration
{
	/// <summary>
	/// Projection of a school reduced to its id and name; MandantenMitId exposes these instead of
	/// Schule entities.
	/// </summary>
	public class SchuleMitId
	{
		[Remote(Fetch = true)]
		public int Id { get; set; }
		[Remote(Fetch = true)]
		public string Schulname { get; set; }
	}

	[Workflow(typeof(AdminItemContextWorkflow<>),
		typeof(RenriNex.ValreRix.Platform.PageWorkflow<>),
		typeof(SaveWorkflow<>),
		typeof(SaveFooterWorkflow<>))]
	public class BenutzerübersichtViewModel : ViewViewModel, IRemoteFetchHint
	{
		private readonly ItemCollection<User> users;

		public IEnumerable<Schule> Mandanten { get; }

		public IEnumerable<SchuleMitId> MandantenMitId { get; }

		public BenutzerübersichtViewModel(ViewModel owner)
			: base(owner)
		{
			// Resolves the context an owner registered; InitUserViewModel, for example, registers
			// its own BasisItemContext before creating this view model, so users created here
			// belong to that context.
			var context = Resolve<BasisItemContext>();
			using (var tx = context.BeginTransaction(IsolationLevel.ReadCommitted))
			{ 
				// Schools are sorted by name and materialized while the transaction is still open,
				// so the list stays usable after it is disposed.
				this.Mandanten = tx.Query<Schule>().OrderBy(m => m.Schulname).ToList();
				this.RegisterInstance(Mandanten);
				this.MandantenMitId = this.Mandanten.Select(m => new SchuleMitId { Id = m.Id, Schulname = m.Schulname }).ToList();

				// FetchMany loads each user's Mandanten in the same query; the first ToList runs
				// it, and sorting by UserName then happens in memory. Users added later are
				// appended, not sorted in.
				this.users = new ItemCollection<User>(context, tx.Query<User>().FetchMany(u => u.Mandanten).ToList().OrderBy(u => u.UserName).ToList());
				this.RegisterInstance(this.users);
			}
		}

		[Remote(Fetch=true)]
		public IEnumerable Users
		{
			get { return (IEnumerable)Store.GetViewModel(() => Users, () => this.users); }
		}

		public ICommand BrowseToNeuerBenutzer
		{
			get
			{
				return Store.GetCommand(() => BrowseToNeuerBenutzer, () =>
				{
					var dialogModel = new BenutzerPasswordDialogModel(this, "Neuer Benutzer");

					var dialogResult = this.Resolve<IDialogService>().ShowDialog(dialogModel);

					// Only a result equal to true creates a user; any other result leaves the list
					// unchanged.
					if (dialogResult == true)
					{
						// The user is created in the resolved context and is only persisted when
						// that context is saved, here by CommandSave or by
						// InitUserViewModel.CommandOk.
						var user = this.Resolve<BasisItemContext>().Create<User>();
						user.UserName = dialogModel.TextBoxUserName.Value;
						user.Password = dialogModel.PasswordBox.Value;
						//Im Falle einer Datenbank wir gleich gemandanteter Benutzer angelegt
						if (Mandanten.Count() == 1)
							user.Mandanten.Add(Mandanten.First());
						users.Add(user);
					}
				});
			}
		}

		public ICommand CommandSave
		{
			get
			{
				return Store.GetCommand(() => CommandSave, () =>
				{
					var context = Resolve<BasisItemContext>();
					// Commits every pending change of the context, including users created by
					// BrowseToNeuerBenutzer.
					context.Save(IsolationLevel.ReadCommitted);
				});
			}
		}

		/// <summary>
		/// Each path names a property the client fetches for every element of MandantenMitId or
		/// Users and must match a member of SchuleMitId or User.
		/// </summary>
		public void EnumRemoteFetchPaths(RemoteFetchPathCollection remoteFetchPaths)
		{
			remoteFetchPaths.Add("MandantenMitId[].Id");
			remoteFetchPaths.Add("MandantenMitId[].Schulname");
			remoteFetchPaths.Add("Users[].UserName");
			remoteFetchPaths.Add("Users[].DisplayName");
			remoteFetchPaths.Add("Users[].CommandChangePassword");
			remoteFetchPaths.Add("Users[].CommandDelete");
		}
	}
}
