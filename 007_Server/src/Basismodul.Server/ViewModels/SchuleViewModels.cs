using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;

namespace RenriNex.ValreRix.Basismodul
{
    [Workflow(typeof(AclWorkflow<>), typeof(ItemContextWorkflow<>), typeof(PageWorkflow<>), typeof(SaveWorkflow<>), typeof(SaveFooterWorkflow<>))]
    [AclWorkflow(Aendern = "SchuleAendern")]
    [DisplayName("Schulstammdaten")]
    public class SchuleStammdatenAnsichtViewModel : ViewViewModel
    {
        public int ErzbPersonCount { get;}

        public int ErzbPersonVerwaistCount { get; }

        public int ErzbPersonDuplikatCount { get; }

        public int KrankenkasseCount { get; }

        public int KrankenkasseVerwaistCount { get; }

        public int ArztVerwaistCount { get; }

        public int ArztCount { get; }

        public int FremdschuleCount { get; }

        public int FremdschuleVerwaistCount { get; }
        
        public SchulansichtViewModel Schule
        {
            get
            {
                return this.Store.GetConst(() => this.Schule, () => new SchulansichtViewModel(this, this.Resolve<BasisItemContext>().Schule, ViewModelMode.Ansicht));
            }
        }

        public ICommand CommandSchulansicht
        {
            get
            {
                return this.Store.GetCommandBrowseTo(() => this.CommandSchulansicht, this.Resolve<INavigationService>(), typeof(SchulansichtWorkflow));
            }
        }

        public ICommand CommandDatenschutz { get; }

        public ICommand CommandArztÜbersicht
        {
            get
            {
                return this.Store.GetCommandBrowseTo(() => this.CommandArztÜbersicht, this.Resolve<INavigationService>(), typeof(ArztÜbersichtViewModel));
            }
        }

        public ICommand CommandKrankenkasseÜbersicht
        {
            get
            {
                return this.Store.GetCommandBrowseTo(() => this.CommandKrankenkasseÜbersicht, this.Resolve<INavigationService>(), typeof(KrankenkasseÜbersichtViewModel));
            }
        }

        public ICommand CommandFremdschuleÜbersicht
        {
            get
            {
                return this.Store.GetCommandBrowseTo(() => this.CommandFremdschuleÜbersicht, this.Resolve<INavigationService>(), typeof(FremdschuleÜbersichtViewModel));
            }
        }

        public ICommand CommandErzbPersonDuplikat
        {
            get
            {
                return this.Store.GetCommandBrowseTo(() => this.CommandErzbPersonDuplikat, this.Resolve<INavigationService>(), typeof(ErzbPersonDuplikatWorkflow));
            }
        }

        public User User
        {
            get
            {
                return this.Resolve<UserSessionState>().User;
            }
        }

        private void pc(object p)
        {
            this.Resolve<INavigationService>().BrowseTo<DatenschutzViewModel>();
        }
    }
}
