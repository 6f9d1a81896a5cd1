/*
 * Student error row for missing religion, with a lookup editor tied to the student's Konfession
 * property; the class statistics check adds it when Konfession is null.
 */
using RenriNex.ViewModels;
using RenriNex.ValreRix.Basismodul;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
    public class KonfessionPlausiFehlerViewModel : SimpleSchülerPlausiFehlerViewModel
    {
        public KonfessionPlausiFehlerViewModel(ViewModel owner, Schüler schüler)
            : base(owner, schüler)
        {
            this.Editor = new StammdatenLookupModel<object>(this, schüler, "Konfession");
            this.Message = "Religion ist nicht angegeben";
        }

        [Remote(Fetch = true)]
        public StammdatenLookupModel<object> Editor
        {
            get;
        }
    }
}
