/*
 * View model for a Person that exposes the Person itself and a Vorname control; leaving that
 * control's text box triggers CalculateGeschlecht on the person.
 */
using RenriNex.Bind;
using RenriNex.ViewModels;
using RenriNex.ValreRix.Platform;

namespace RenriNex.ValreRix.Basismodul
{
    [ModelType(typeof(Person))]
    public class PersonViewModel : BasisItemViewModel
    {
        private readonly Person person;

        public PersonViewModel(ViewModel owner, Person person) :
            base(owner, person)
        {
            this.person = person;
        }

        public Person Person => person;

        public CommonControlModel Vorname =>
            Store.GetDefault(() => Vorname, () => person.Vorname, viewModel =>
            {
                // Only a StringTextBoxModel gets the handler; other control types are left as they
                // are.
                if (viewModel is StringTextBoxModel textBox)
                    textBox.LostFocus += (sender, e) =>
                    {
                        // Runs on every LostFocus and is deferred through Delay rather than
                        // executed inside the event.
                        Delay(() => person.CalculateGeschlecht());
                    };
            });
    }
}
