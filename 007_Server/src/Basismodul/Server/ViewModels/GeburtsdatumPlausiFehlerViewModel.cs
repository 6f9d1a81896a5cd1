/*
 * Plausibility error entry for a pupil without a Geburtsdatum. It provides a nullable date picker
 * bound to the pupil's Geburtsdatum.
 */
using RenriNex.Bind;
using RenriNex.Entities;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
  public class GeburtsdatumPlausiFehlerViewModel : SimpleSchülerPlausiFehlerViewModel
  {
    public GeburtsdatumPlausiFehlerViewModel(RenriNex.ViewModels.ViewModel owner, Schüler schüler)
      :base(owner, schüler)
    {
      this.Editor = new RenriNex.ViewModels.NullableDatePickerModel(this);
      // The binding writes the picked date directly into the pupil entity.
      this.Editor.BindValue().ToSource(schüler, nameof(Basismodul.Schüler.Geburtsdatum));
      this.Message = "Geburtsdatum ist nicht angegeben";
    }

    [Remote(Fetch = true)]
    public RenriNex.ViewModels.NullableDatePickerModel Editor { get; }
  }
}
