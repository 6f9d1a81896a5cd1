/*
 * Student error row for a missing school of origin on entering this school; its lookup editor is
 * tied to the student's Neuzugangsart property, which is the field this message refers to.
 */
using RenriNex.ViewModels;
using RenriNex.ValreRix.Basismodul;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
    public class SchulischeHerkunftPlausiFehlerViewModel : SimpleSchülerPlausiFehlerViewModel
    {
        public SchulischeHerkunftPlausiFehlerViewModel(ViewModel owner, Schüler schüler)
            : base(owner, schüler)
        {
            this.Editor = new StammdatenLookupModel<object>(this, schüler, "Neuzugangsart");
            this.Message = "Schulische Herkunft (bei Eintritt in diese Schule) ist nicht angegeben";
        }

        [Remote(Fetch = true)]
        public StammdatenLookupModel<object> Editor
        {
            get;
        }
    }
}
