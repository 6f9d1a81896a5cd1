using System.ComponentModel;
using System.Windows.Input;
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
#if DOTNET
#endif

namespace RenriNex.ValreRix.Basismodul {
    [Workflow(typeof(AclWorkflow<>), typeof(ItemContextWorkflow<>), typeof(PageWorkflow<>))]
    [AclWorkflow("LlsVerwalten")]
    [DisplayName("Leihen und Lernen Saar - Übersicht")]
    public class LLSÜbersichtViewModel : ViewViewModel
    {
        public LLSÜbersichtViewModel(ViewModel owner) : base(owner) {
            var formularStorage = new FormularStorageService(this, Resolve<ItemPersistenceService<BasisItemContext>>(), Resolve<FileSystemService>(), FormularDefinition.GetDefinition("LLSAnmeldung").Ordner);
            RegisterInstance(formularStorage);
        }
#region Property CommandSchulansicht
        public ICommand CommandSchulansicht {
            get { return Store.GetCommand(() => CommandSchulansicht, () => {
                Resolve<INavigationService>().BrowseTo<LLSSchulansichtViewModel>();
            }); }
        }
#endregion
#region Property AnmeldeformularItemLinkList
        public FormularItemLinkList AnmeldeformularItemLinkList {
            get { return Store.GetConst(() => AnmeldeformularItemLinkList, () => new FormularItemLinkList(this, "LLS Anmeldeformular", "LLSAnmeldung")); }
        }
#endregion
#region Property CommandAnmeldeformular
        public ICommand CommandAnmeldeformular {
            get {
                return Store.GetCommand(() => CommandAnmeldeformular, () => {
                    Resolve<INavigationService>().BrowseTo<LLSAnmeldeformularWorkflow>();
                });
            }
        }
#endregion
#region Property CommandUploadManuell
        public ICommand CommandUploadManuell {
            get {
                return Store.GetCommand(() => CommandUploadManuell, () => {
                    Resolve<INavigationService>().BrowseTo<LLSUploadManuellWorkflow>();
                });
            }
        }
#endregion
    }
}
