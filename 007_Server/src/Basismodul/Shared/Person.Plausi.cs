/*
 * A plausibility error row for one absence of one teacher, with its message given by the caller.
 * The row shows the teacher's name and offers editors bound straight to the absence's Grund,
 * VonDatum and BisDatum. It also has a command that deletes the absence.
 */
using System.ComponentModel;
using RenriNex.Bind;
using RenriNex.Entities;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
  public class AbwesenheitPlausiFehlerViewModel : PlausiFehlerViewModel
  {
    public AbwesenheitPlausiFehlerViewModel(RenriNex.ViewModels.ViewModel owner, Lehrer lehrer, Abwesenheit abwesenheit, string message)
      : base(owner)
    {
      this.Lehrer = lehrer;
      this.Abwesenheit = abwesenheit;
      this.Message = message;

      this.Grund = new StammdatenLookupModel<object>(this, abwesenheit, nameof(Basismodul.Abwesenheit.Grund));
      this.VonDatum = new RenriNex.ViewModels.NullableDatePickerModel(this);
      this.VonDatum.BindValue().ToSource(abwesenheit, nameof(Basismodul.Abwesenheit.VonDatum));
      this.BisDatum = new RenriNex.ViewModels.NullableDatePickerModel(this);
      this.BisDatum.BindValue().ToSource(abwesenheit, nameof(Basismodul.Abwesenheit.BisDatum));
      this.CommandDelete = new RenriNex.ViewModels.RelayCommand((p) =>
      {
        // After deleting the entity, IsDeleted is set and the change is raised explicitly, because
        // the auto-property raises no notification itself.
        abwesenheit.Delete();
        IsDeleted = true;
        this.RaisePropertyChanged(new PropertyChangedEventArgs(nameof(IsDeleted)));
      });
    }

    public Lehrer Lehrer { get; }
    public Abwesenheit Abwesenheit { get; }

    /// <summary>
    /// This row type is always reported at severity Fehler.
    /// </summary>
    [Remote(Fetch = true)]
    public override PlausiFehlerTyp FehlerTyp => PlausiFehlerTyp.Fehler;

    [Remote(Fetch = true)]
    public string Name => Lehrer.Name;

    [Remote(Fetch = true)]
    public string Vorname => Lehrer.Vorname;

    [Remote(Fetch = true)]    
    public string? Message { get; set; }

    [Remote(Fetch = true)]
    public StammdatenLookupModel Grund { get; }

    [Remote(Fetch = true)]
    public RenriNex.ViewModels.NullableDatePickerModel VonDatum { get; }

    [Remote(Fetch = true)]
    public RenriNex.ViewModels.NullableDatePickerModel BisDatum { get; }

    [Remote(Fetch = true)]
    public bool IsDeleted { get; set; }


    [Remote(Fetch = true)]
    public System.Windows.Input.ICommand CommandDelete { get; }
  }
}
