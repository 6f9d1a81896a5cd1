/*
 * Builds, for one list-layout document, the link to the list-data editor, offered only to users
 * with write rights for that document's folder.
 */
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
	[ModelType(typeof(DokumentContentInfo<Listenlayout>))]
	public class ListenlayoutContentInfoViewModel : ModelViewModel
	{
		private readonly DokumentContentInfo<Listenlayout> contentInfo;

		public ListenlayoutContentInfoViewModel(ViewModel owner, DokumentContentInfo<Listenlayout> contentInfo)
			: base(owner, contentInfo)
		{
			this.contentInfo = contentInfo;
		}

		public LinkModel LinkListenDatenEditor
		{
			get
			{
				return this.Store.GetConst(
					() => this.LinkListenDatenEditor,
					() =>
					{
						// Because && binds tighter than ||, each folder is paired with its own
						// right: "Schüler" requires AclSchuelerAendern and "LehrerBewegung"
						// requires AclLehrerAendern. Because of the comparison with true, a
						// non-true right counts as denied.
						if (
							contentInfo.DokumentInfo.Storage.OrdnerId == "Schüler" && this.User.AclSchuelerAendern == true
							|| contentInfo.DokumentInfo.Storage.OrdnerId == "LehrerBewegung" && this.User.AclLehrerAendern == true
						)
						{
							// The editor receives the document's folder, name and system flag from
							// its DokumentInfo.
							return new LinkModel(
								this,
								"Daten bearbeiten",
								() => NavigationContextHelper.BrowseTo<ListenDatenEditorWorkflow>(
									this.Resolve<INavigationService>(),
									new ListenlayoutWorkflowArgs()
									{
										Ordner = contentInfo.DokumentInfo.Storage.Ordner,
										Name = contentInfo.DokumentInfo.Name,
										IsSystem = contentInfo.DokumentInfo.Storage.IsSystem,
									}
								)
							);
						}

						// Any other folder, or a missing right, leaves the link null.
						return null;
					}
				);
			}
		}

		public User User
		{
			get { return Resolve<UserSessionState>().User; }
		}
	}
}
