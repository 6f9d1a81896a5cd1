/*
 * Wraps a LehrerBewegung as a value view model. It gives access to the wrapped entity and to a
 * view model for its teacher. It also gives the movement's absences as one string, each rendered
 * by its ToString and joined with line feeds.
 */
using System.Diagnostics.Contracts;
using System.Linq;
using System.Linq.Expressions;
using RenriNex.Bind;
using RenriNex.Entities;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
    public class LehrerBewegungValueViewModel : BasismodulValueViewModel
    {
        private readonly LehrerBewegung bewegung;

        public LehrerBewegungValueViewModel(ViewModel owner, LehrerBewegung bewegung)
            : base(owner, bewegung)
        {
            this.bewegung = bewegung;
        }

        public LehrerBewegung Bewegung
        {
            get { return bewegung; }
        }

        public LehrerValueViewModel Lehrer
        {
            // GetConst is given a factory that wraps bewegung.Lehrer with this model as owner.
            get { return Store.GetConst(() => Lehrer, () => new LehrerValueViewModel(this, bewegung.Lehrer)); }
        }

        public string Abwesenheiten
        {
            // An empty absence collection yields an empty string.
            get { return string.Join("\n", bewegung.Abwesenheiten); }
        }

        private void OnNotify()
        {
            // Only Abwesenheiten is announced here; the other properties raise no notification
            // from this model.
            RaisePropertyChanged(() => Abwesenheiten);
        }
    }
}
