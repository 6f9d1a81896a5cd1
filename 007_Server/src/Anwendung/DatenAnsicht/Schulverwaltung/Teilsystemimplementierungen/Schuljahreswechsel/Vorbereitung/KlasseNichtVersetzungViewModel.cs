/*
 * Wraps a KlasseNichtVersetzung model for the view and exposes one command that calls the model's
 * Add. The model instance comes from the owner and is kept for that command.
 */
using System.Linq.Expressions;
using System.Windows.Input;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
    [ModelType(typeof(KlasseNichtVersetzung))]
    public class KlasseNichtVersetzungViewModel : ModelViewModel
    {
        private readonly KlasseNichtVersetzung klasseNichtVersetzung;

        public KlasseNichtVersetzungViewModel(ViewModel owner, KlasseNichtVersetzung klasseNichtVersetzung)
            : base(owner, klasseNichtVersetzung)
        {
            this.klasseNichtVersetzung = klasseNichtVersetzung;
        }

        public ICommand CommandAdd
        {
            get { return this.Store.GetCommand(() => this.CommandAdd, () => klasseNichtVersetzung.Add()); }
        }
    }
}
