/*
 * School error row for a missing school number, with a lookup editor tied to the Schulnummer
 * property of the school passed in.
 */
using RenriNex.ViewModels;
using RenriNex.ValreRix.Basismodul;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
    public class SchulnummerPlausiFehlerViewModel : SimpleSchulePlausiFehlerViewModel
    {
        public SchulnummerPlausiFehlerViewModel(ViewModel owner, Schule schule)
            : base(owner, schule)
        {
            this.Editor = new StammdatenLookupModel<object>(this, schule, "Schulnummer");
            this.Message = "Es ist keine Schulnummer angegeben";
        }
        [Remote(Fetch = true)]
        public StammdatenLookupModel<object> Editor
        {
            get;
        }
    }
}
