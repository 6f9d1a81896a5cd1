/*
 * Wraps one LehrerBewegung for display. It exposes the movement's absences as a child collection
 * and a command that opens the full view of this movement.
 */
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using System.Linq;
using System.Windows.Input;

namespace RenriNex.ValreRix.Basismodul
{
    [ModelType(typeof(LehrerBewegung))]
    public class LehrerBewegungViewModel : PersonBewegungViewModel
    {
        private readonly LehrerBewegung bewegung;

        public LehrerBewegungViewModel(ViewModel owner, LehrerBewegung bewegung)
            : base(owner, bewegung)
        {
            this.bewegung = bewegung;
        }

        public ViewModelCollection Abwesenheiten
        {
            get
            {
                return Store.GetConst(() => Abwesenheiten, () =>
                {
                    return new ViewModelCollection<Abwesenheit>(this, bewegung.Abwesenheiten, (abwesenheiten) =>
                    {
                        // Newest first by Id: absences with ids 7, 3 and 12 are listed as 12, 7,
                        // 3.
                        return abwesenheiten.OrderByDescending(a => a.Id);
                    });
                }, null, true);
            }
        }

        public ICommand CommandGoTo
        {
            get
            {
                return Store.GetCommand(() => CommandGoTo, () =>
                {
                    // Passes the movement itself as the reference, so the target view opens this
                    // exact record.
                    NavigationContext.BrowseTo<LehrerBewegungansichtViewModel>(new ItemReferenceArgs(bewegung));
                });
            }
        }
    }
}
