/*
 * Counterpart to AbgangLinkModel: a link that clears a person's Abgangsdatum without a dialog. It
 * is visible only while IsAbgang is true, and its label tracks the person's name through the
 * constructor's bindings.
 */
using RenriNex.Bind;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using System.Windows;


namespace RenriNex.ValreRix.Basismodul
{
    public class AbgangRückgängigLinkModel : ModelLinkModel
    {
        private readonly Person person;


        public AbgangRückgängigLinkModel(ViewModel owner, Person person) :
            base(owner, person)
        {
            this.person = person;
            ValueBindingHelper.ToSource(ValueBindingHelper.BindAction(this, () => RaisePropertyChanged(() => Label)), person, x => x.Vorname, x => x.Name);
            // Visibility is the inverse of AbgangLinkModel's, so for a given IsAbgang value
            // exactly one of the two links is shown.
            ValueBindingHelper.ToSource(ValueBindingHelper.BindAction(this, () => RaisePropertyChanged(() => Visibility)), person, x => x.IsAbgang);
        }

        public override string Label
        {
            get => $"Abgangsmarkierung von {person.Vollname} aufheben";
            set { }
        }

        public override Visibility Visibility
        {
            get => person.IsAbgang? Visibility.Visible : Visibility.Collapsed;
        }

        protected override void OnExecute()
        {
            // Setting null removes the mark. Unlike AbgangLinkModel, no callback is run
            // afterwards.
            person.Abgangsdatum = null;
        }
    }
}
