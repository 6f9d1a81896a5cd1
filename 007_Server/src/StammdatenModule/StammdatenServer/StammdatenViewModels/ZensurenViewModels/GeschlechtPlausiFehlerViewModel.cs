/*
 * Student error row for a missing gender, offering a combo box over the Gender enum whose value is
 * bound to the student's Geschlecht property, so a choice made there is written to the student.
 */
using RenriNex.ViewModels;
using RenriNex.Bind;
using RenriNex.ValreRix.Basismodul;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
    public class GeschlechtPlausiFehlerViewModel : SimpleSchülerPlausiFehlerViewModel
    {
        public GeschlechtPlausiFehlerViewModel(ViewModel owner, Schüler schüler)
            : base(owner, schüler)
        {
            this.Editor = new EnumComboBoxModel(this, typeof(Gender), null);
            this.Editor.BindValue().ToSource(schüler, "Geschlecht");
            this.Message = "Geschlecht ist nicht angegeben";
        }
        [Remote(Fetch = true)]
        public EnumComboBoxModel Editor
        {
            get;
        }
    }
}
