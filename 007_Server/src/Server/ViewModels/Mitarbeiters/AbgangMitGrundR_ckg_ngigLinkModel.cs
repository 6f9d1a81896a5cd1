/*
 * Offers a link that clears a teacher's departure marking by setting its date and reason to null.
 * The link is shown only while the teacher is marked as departing. Two bindings on the Lehrer keep
 * the label and the visibility in step with its name fields and its IsAbgang flag.
 */
using RenriNex.Bind;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using System.Windows;

namespace RenriNex.ValreRix.Basismodul
{
    public class AbgangMitGrundRückgängigLinkModel : ModelLinkModel
    {
        private readonly Lehrer person;

        public AbgangMitGrundRückgängigLinkModel(ViewModel owner, Lehrer person)
            : base(owner, person)
        {
            this.person = person;
            // Changes to Vorname or Name raise Label again, since the label text embeds the full
            // name.
            this.BindAction(()=>
            {
                RaisePropertyChanged(() => Label);
            })
            .ToSource<Lehrer>(person, x => x.Vorname, x => x.Name);

            this.BindAction(() =>
            {
                RaisePropertyChanged(() => Visibility);
            })
            .ToSource<Lehrer>(person, x => x.IsAbgang);
        }

        public override string Label
        {
            get { return $"Abgangsmarkierung von {person.Vollname} aufheben"; }
            set { }
        }

        public override Visibility Visibility
        {
            get { return person.IsAbgang ? Visibility.Visible : Visibility.Collapsed; }
        }

        protected override void OnExecute()
        {
            person.Abgangsdatum = null;
            person.Abgangsgrund = null;
        }

    }
}
