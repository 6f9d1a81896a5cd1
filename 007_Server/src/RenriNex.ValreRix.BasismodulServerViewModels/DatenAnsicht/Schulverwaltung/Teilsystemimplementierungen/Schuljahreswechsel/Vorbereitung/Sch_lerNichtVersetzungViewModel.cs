/*
 * Wraps a SchülerNichtVersetzung for the view and exposes one command that calls Delete on that
 * model, using the instance kept from the constructor.
 */
using System.Windows.Input;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
    [ModelType(typeof(SchülerNichtVersetzung))]
    public class SchülerNichtVersetzungViewModel : ModelViewModel
    {
        private readonly SchülerNichtVersetzung schülerNichtVersetzung;

        public SchülerNichtVersetzungViewModel(ViewModel owner, SchülerNichtVersetzung schülerNichtVersetzung)
            : base(owner, schülerNichtVersetzung)
        {
            this.schülerNichtVersetzung = schülerNichtVersetzung;
        }

        public ICommand CommandDelete
        {
            get { return this.Store.GetCommand(() => this.CommandDelete, () => this.schülerNichtVersetzung.Delete()); }
        }
    }
}
