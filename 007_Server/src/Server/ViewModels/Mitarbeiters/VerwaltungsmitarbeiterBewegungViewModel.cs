/*
 * Wraps one VerwaltungsmitarbeiterBewegung for display, with a command that opens the full view of
 * this movement.
 */
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using System.Windows.Input;

namespace RenriNex.ValreRix.Basismodul
{
    [ModelType(typeof(VerwaltungsmitarbeiterBewegung))]
    public class VerwaltungsmitarbeiterBewegungViewModel : PersonBewegungViewModel
    {
        private readonly VerwaltungsmitarbeiterBewegung bewegung;

        public VerwaltungsmitarbeiterBewegungViewModel(ViewModel owner, VerwaltungsmitarbeiterBewegung bewegung)
            : base(owner, bewegung)
        {
            this.bewegung = bewegung;
        }

        public ICommand CommandGoTo
        {
            get
            {
                return Store.GetCommand(() => CommandGoTo, () =>
                {
                    // The movement itself is the reference, so the view opens this exact record.
                    NavigationContext.BrowseTo<VerwaltungsmitarbeiterBewegungansichtViewModel>(new ItemReferenceArgs(bewegung));
                });
            }
        }
    }
}
