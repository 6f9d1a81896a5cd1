/*
 * Selection page, marked as a workflow, offering four navigation commands to the statistics areas:
 * Stala, Bedarfsmeldung, class statistics and the absences view. Each command ignores its
 * parameter and resolves INavigationService only when it runs. The first three target workflows;
 * the last one targets a view model directly.
 */
using System.Windows;
using System.Windows.Input;

using RenriNex.ViewModels;
using RenriNex.ValreRix.Platform;
using RenriNex.ValreRix.Basismodul.Localization;

namespace RenriNex.ValreRix.Basismodul
{
    [Workflow]
    public class StatistikauswahlViewModel : ViewViewModel
    {
        public StatistikauswahlViewModel(ViewModel owner)
            : base(owner)
        {
            GoToStala = new RelayCommand(p =>
            {
                NavigationContextHelper.BrowseTo<StalaWorkflow>(Resolve<INavigationService>());
            });

            GoToBedarfsmeldung = new RelayCommand(p =>
            {
                NavigationContextHelper.BrowseTo<BedarfsmeldungWorkflow>(Resolve<INavigationService>());
            });

            GoToKlassenstatistik = new RelayCommand(p =>
            {
                NavigationContextHelper.BrowseTo<KlassenstatistikWorkflow>(Resolve<INavigationService>());
            });

            GoToAbwesenheitenansicht = new RelayCommand(p =>
            {
                NavigationContextHelper.BrowseTo<AbwesenheitenansichtViewModel>(Resolve<INavigationService>());
            });
        }

        public ICommand GoToStala { get; }
        public ICommand GoToBedarfsmeldung { get; }
        public ICommand GoToKlassenstatistik { get; }
        public ICommand GoToAbwesenheitenansicht { get; }
    }
}
