/*
 * Editing view model for a Schule. It exposes the LLS school id as a bound text box, letterhead
 * and footer pictures with import and remove commands, a letter template link list, and lookups
 * for the emergency physician and the staff roles. A form storage service for the Schule folder is
 * registered during construction. The mode decides whether the management section is visible. The
 * picture properties are refreshed by value bindings on the entity, not by the commands.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using System.Windows;
using RenriNex.Bind;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using RenriNex.Entities;
using System.Windows.Input;

namespace RenriNex.ValreRix.Basismodul
{
	public class SchulansichtViewModel : BasisItemViewModel
	{
		private readonly ViewModelMode mode;
		private readonly Schule schule;

		public SchulansichtViewModel(ViewModel owner, Schule schule, ViewModelMode mode)
			: base(owner, schule)
		{
			var formularStorageService = new FormularStorageService(this, this.Resolve<ItemPersistenceService<BasisItemContext>>(), this.Resolve<FileSystemService>(), FormularDefinition.GetDefinition("Schule").Ordner);
			// Registered as an instance; this class does not use the variable again.
			this.RegisterInstance(formularStorageService);

			this.schule = schule;
			this.mode = mode;

			var user = Resolve<UserSessionState>().User;

			// The maximum length is read from the Schule type metadata of the item context. The
			// field is read-only unless AclLlsStammdatenVerwalten is exactly true, so a null value
			// also locks it.
			this.LLS_Schule_ID = new StringTextBoxModel(this) { MaxLength = ((BasisItemContext)schule.Context).GetItemType(typeof(Schule)).FindMember(nameof(Schule.LLS_Schule_ID)).MaxLength, IsReadOnly = user.AclLlsStammdatenVerwalten != true };
			this.LLS_Schule_ID.BindValue().ToSource(schule, x => x.LLS_Schule_ID);

			// Whenever schule.Briefkopf changes, PropertyChanged is raised for Briefkopf, so the
			// import and remove commands do not have to raise it themselves.
			ValueBindingHelper.ToSource(this.BindAction(() => this.RaisePropertyChanged(() => this.Briefkopf)), schule, x => x.Briefkopf);
			// Same refresh path for the footer picture.
			ValueBindingHelper.ToSource(this.BindAction(() => this.RaisePropertyChanged(() => this.Fusszeile)), schule, x => x.Fusszeile);
		}

		public StringTextBoxModel LLS_Schule_ID { get; }

		public Picture Briefkopf => this.schule.Briefkopf;

		public ICommand CommandImportBriefkopf => this.Store.GetCommand(() => this.CommandImportBriefkopf, () =>
		{
			var dialog = new OpenFileDialogModel(this);
			var result = this.Resolve<IDialogService>().ShowDialog(dialog);
			if (result == true)
			{
				// The file content is wrapped in a memory stream that is disposed after loading.
				using (var stream = new MemoryStream(dialog.Content.ReadAllBytes()))
				{
					try
					{
						this.schule.LoadBriefkopf(stream);
					}
					catch (NotSupportedException)
					{
						// Only NotSupportedException is caught; any other loading error is passed
						// on.
						this.Resolve<IDialogService>().ShowMessageBox("Dieses Dateiformat kann nicht eingelesen werden. Bitte geben Sie eine Bilddatei an (z.B. jpg).", "Dateiformat nicht unterstützt", MessageBoxButton.OK, MessageBoxImage.Error);
					}
				}
			}
		});

		public ICommand CommandRemoveBriefkopf => this.Store.GetCommand(() => this.CommandRemoveBriefkopf, () =>
		{
			this.schule.RemoveBriefkopf();
		});

		public Picture Fusszeile => this.schule.Fusszeile;

		public ICommand CommandImportFusszeile => this.Store.GetCommand(() => this.CommandImportFusszeile, () =>
		{
			var dialog = new OpenFileDialogModel(this);
			var result = this.Resolve<IDialogService>().ShowDialog(dialog);
			if (result == true)
			{
				// Same handling as the letterhead import, but for the footer picture.
				using (var stream = new MemoryStream(dialog.Content.ReadAllBytes()))
				{
					try
					{
						this.schule.LoadFusszeile(stream);
					}
					catch (NotSupportedException)
					{
						this.Resolve<IDialogService>().ShowMessageBox("Dieses Dateiformat kann nicht eingelesen werden. Bitte geben Sie eine Bilddatei an (z.B. jpg).", "Dateiformat nicht unterstützt", MessageBoxButton.OK, MessageBoxImage.Error);
					}
				}
			}
		});

		public ICommand CommandRemoveFusszeile => this.Store.GetCommand(() => this.CommandRemoveFusszeile, () =>
		{
			this.schule.RemoveFusszeile();
		});

		public FormularItemLinkList BriefbogenLinkList => this.Store.GetConst(() => this.BriefbogenLinkList, () => new FormularItemLinkList(this, "Briefbogen", "Schule"));

		public InstitutionLookupModel Notfallmediziner => this.Store.GetConst(() => this.Notfallmediziner, () => new InstitutionLookupModel<Schule>(this, this.schule, x => x.Notfallmediziner));

		/// <summary>
		/// The management fields are visible only in Bearbeiten mode; every other mode collapses
		/// them.
		/// </summary>
		public Visibility VisibilitySchulleitungUndVerwaltung => this.mode == ViewModelMode.Bearbeiten ? Visibility.Visible : Visibility.Collapsed;

		public PersonLookupModel<Schule> Rektor => this.Store.GetConst(() => this.Rektor, () => new PersonLookupModel<Schule>(this, this.schule, x => x.Rektor));

		public PersonLookupModel<Schule> Konrektor => this.Store.GetConst(() => this.Konrektor, () => new PersonLookupModel<Schule>(this, this.schule, x => x.Konrektor));

		public PersonLookupModel<Schule> Sekretariat => this.Store.GetConst(() => this.Sekretariat, () => new PersonLookupModel<Schule>(this, this.schule, x => x.Sekretariat));

		public PersonLookupModel<Schule> Hausmeister => this.Store.GetConst(() => this.Hausmeister, () => new PersonLookupModel<Schule>(this, this.schule, x => x.Hausmeister));
	}
}
