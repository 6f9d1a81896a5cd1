/*
 * Link that marks a Person as gone by asking for a date in an AbgangDialogModel and writing that
 * date to Abgangsdatum. It shows only while the person's IsAbgang is false. Its label follows the
 * person's name through bindings set up in the constructor. The executed callback runs only after
 * the dialog is confirmed.
 */
using RenriNex.Bind;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using System;
using System.Windows;


namespace RenriNex.ValreRix.Basismodul
{
    public class AbgangLinkModel : ModelLinkModel
    {
        private readonly Person person;
        private readonly Action executed;

        public AbgangLinkModel(ViewModel owner, Person person, Action executed) :
            base(owner, person)
        {
            this.person = person;
            this.executed = executed;
            // Re-raises the Label change whenever Vorname or Name changes, so the computed label,
            // which has no stored value, refreshes.
            ValueBindingHelper.ToSource(ValueBindingHelper.BindAction(this, () => RaisePropertyChanged(() => Label)), person, x => x.Vorname, x => x.Name);
            // Re-raises Visibility when IsAbgang changes, so the link hides while IsAbgang is
            // true.
            ValueBindingHelper.ToSource(ValueBindingHelper.BindAction(this, () => RaisePropertyChanged(() => Visibility)), person, x => x.IsAbgang);
        }

        public override string Label
        {
            get => $"{person.Vollname} als abgegangen markieren";
            // Writes are ignored; the label is always built from the person.
            set { }
        }

        public override Visibility Visibility
        {
            get => person.IsAbgang? Visibility.Collapsed : Visibility.Visible;
        }

        protected override void OnExecute()
        {
            // Needs LaufendesSchuljahr to have a value, because .Value is read on the nullable.
            // The date is prefilled with the current date and time.
            var d = new AbgangDialogModel(this, person.Context.Stammdaten.BundeslandInfo, person.Context.Schule.LaufendesSchuljahr.Value);
            d.Datum = DateTime.Now;

            // Only an explicit true applies the date; false or null leaves the person unchanged
            // and skips executed.
            if (this.Resolve<IDialogService>().ShowDialog(d) == true)
            {
                person.Abgangsdatum = d.Datum;
                executed();
            }
        }
    }
}
