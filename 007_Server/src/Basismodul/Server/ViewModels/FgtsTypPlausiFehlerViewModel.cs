/*
 * Plausibility error entry for a school without a Ganztagsschultyp. It offers a combo box over the
 * FgtsTyp values, bound to schule.FgtsTyp.
 */
using RenriNex.Bind;
using RenriNex.Entities;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
  public class FgtsTypPlausiFehlerViewModel : SimpleSchulePlausiFehlerViewModel
  {
    public FgtsTypPlausiFehlerViewModel(RenriNex.ViewModels.ViewModel owner, Schule schule)
      : base(owner, schule)
    {
      this.Editor = new RenriNex.ViewModels.EnumComboBoxModel(this, typeof(FgtsTyp));
      // The binding writes the chosen value straight into the school entity.
      this.Editor.BindValue().ToSource(schule, nameof(Basismodul.Schule.FgtsTyp));
      this.Message = "Ganztagsschultyp ist nicht angegeben";
    }

    [Remote(Fetch = true)]
    public RenriNex.ViewModels.EnumComboBoxModel Editor { get; }
  }
}
