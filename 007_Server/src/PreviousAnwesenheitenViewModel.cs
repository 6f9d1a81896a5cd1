/*
 * View model for a teacher's previous movement record. It offers a command that creates that
 * record on the Lehrer and exposes the record wrapped through Create. A binding to the entity's
 * PreviousBewegung re-raises this model's PreviousBewegung change notification whenever the source
 * changes.
 */
using System.Linq.Expressions;
using System.Windows.Input;
using RenriNex.Bind;
using RenriNex.Entities;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{

    public class PreviousAnwesenheitenViewModel : ViewViewModel
    {
        private readonly Lehrer lehrer;

        public PreviousAnwesenheitenViewModel(ViewModel owner, Lehrer lehrer) : base(owner)
        {
            this.lehrer = lehrer;

            this.BindAction(() => RaisePropertyChanged(() => PreviousBewegung)).ToSource(lehrer, x => x.PreviousBewegung);
        }

        public Lehrer Lehrer
        {
            get { return lehrer; }
        }

        public ICommand CommandCreatePreviousBewegung
        {
            get
            {
                return Store.GetCommand(() => CommandCreatePreviousBewegung, () =>
                {
                    lehrer.CreatePreviousBewegung();
                });
            }
        }

        public object PreviousBewegung
        {
            // Create is called on every read, so each read wraps the entity's current record
            // afresh.
            get { return Create(lehrer.PreviousBewegung); }
        }
    }
}
