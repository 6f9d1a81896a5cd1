/*
 * Resolves the definition of the current Listenlayout and shows, as its content, an instance of
 * the filter view model type that definition names.
 */
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using RenriNex.Remoting.Server;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    public class ListeFilterViewModel : ContentViewModel
    {
        public ListeFilterViewModel(ViewModel owner) : base(owner)
        {
            var definition = GridControlModel.GetDefinition(Resolve<Listenlayout>());
            Content = (ViewModel)Resolve(definition.FilterViewModelType);
        }
    }
}
