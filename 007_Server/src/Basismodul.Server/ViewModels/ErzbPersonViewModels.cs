/*
 * Wraps an ErzbPerson for remoting and raises a change notification for the fetched ToStringProp
 * whenever the person's Name or Vorname changes.
 */
using RenriNex.Bind;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
    public class ErzbPersonValueViewModel : BasismodulValueViewModel<ErzbPerson>
    {
        public ErzbPersonValueViewModel(ViewModel owner, ErzbPerson erzbPerson) : base(owner, erzbPerson)
        {
            this.BindAction(() => this.RaisePropertyChanged(() => this.ToStringProp)).ToSource(erzbPerson, x => x.Name, x => x.Vorname);
        }
        [Remote(Fetch = true)]
        public string ToStringProp => Model.ToString();
    }
}
