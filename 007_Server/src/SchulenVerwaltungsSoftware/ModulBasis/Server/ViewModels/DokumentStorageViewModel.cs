/*
 * Wraps an IDokumentStorage as a view model and publishes its document infos for remote fetch,
 * sorted by name.
 */
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
	[ModelType(typeof(IDokumentStorage))]
	public class DokumentStorageViewModel : ModelViewModel
	{
		private readonly IDokumentStorage storage;

		public DokumentStorageViewModel(ViewModel owner, IDokumentStorage storage)
			: base(owner, storage)
		{
			this.storage = storage;
		}

		[Remote(Fetch = true)]
		public ViewModelCollection DokumentInfos
		{
			get
			{
				// The collection is given the storage's DokumentInfos together with a projection
				// that orders them by Name, so names appear alphabetically, for example
				// "Anmeldung" before "Zeugnis".
				return Store.GetConst(
					() => this.DokumentInfos,
					() => new ViewModelCollection<DokumentInfo>(
						this,
						storage.DokumentInfos,
						(infos) => infos
							.OrderBy((info) => info.Name)));
			}
		}
	}
}
