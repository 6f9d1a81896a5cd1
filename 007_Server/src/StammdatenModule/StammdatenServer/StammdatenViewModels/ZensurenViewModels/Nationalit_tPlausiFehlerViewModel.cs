/*
 * Student error row for missing nationality, with a lookup editor tied to the student's
 * Nationalität property; the class statistics check adds it when Nationalität is null.
 */
using RenriNex.ViewModels;
using RenriNex.ValreRix.Basismodul;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
    public class NationalitätPlausiFehlerViewModel : SimpleSchülerPlausiFehlerViewModel
    {
        public NationalitätPlausiFehlerViewModel(ViewModel owner, Schüler schüler)
            : base(owner, schüler)
        {
            this.Editor = new StammdatenLookupModel<object>(this, schüler, "Nationalität");
            this.Message = "Nationalität ist nicht angegeben";
        }
        [Remote(Fetch = true)]
        public StammdatenLookupModel<object> Editor
        {
            get;
        }
    }
}
