/*
 * Marks a teacher as having left. A link model, visible only while the teacher's IsAbgang is
 * false, opens a dialog collecting a date and a reason from the Stammdaten list "Abgangsgrund".
 * Only when the dialog returns true are the date and reason written to the Lehrer and the executed
 * callback run. Bindings on the teacher's name and IsAbgang make the link refresh its label and
 * visibility when they change.
 */
using RenriNex.Remoting.Server;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RenriNex.ValreRix.Platform;
using RenriNex.ValreRix.Database;
using RenriNex.Bind;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
    public class AbgangMitGrundDialogModel : DialogModel
    {
        public AbgangMitGrundDialogModel(ViewModel owner, BundeslandInfo bundeslandInfo, int schuljahr) : base(owner)
        {
            this.bundeslandInfo = bundeslandInfo;
            this.schuljahr = schuljahr;
        }

        private readonly BundeslandInfo bundeslandInfo;
        private readonly int schuljahr;

        /// <summary>
        /// Datum, AbgangsgrundCandidates and Abgangsgrund are held in Store and are filled by the
        /// creator before the dialog is shown.
        /// </summary>
        public DateTime Datum
        {
            get { return Store.Get(() => Datum); }
            set { Store.Set(() => Datum, value); }
        }

        public IEnumerable<StammdatenEintrag> AbgangsgrundCandidates
        {
            get { return Store.Get(() => AbgangsgrundCandidates); }
            set { Store.Set(() => AbgangsgrundCandidates, value); }
        }

        public StammdatenEintrag Abgangsgrund
        {
            get { return Store.Get(() => Abgangsgrund); }
            set { Store.Set(() => Abgangsgrund, value); }
        } 
    }

    public class AbgangMitGrundLinkModel : ModelLinkModel
    {
        public AbgangMitGrundLinkModel(ViewModel owner, Lehrer person, Action executed) : base(owner, person)
        {
            this.person = person;
            this.executed = executed;

            // A change of Vorname or Name re-raises Label, and a change of IsAbgang re-raises
            // Visibility, so the link text and its hiding follow the teacher.
            this.BindAction(RaiseLabelChanged).ToSource(person, 
                                           x => x.Vorname, x => x.Name); 
            this.BindAction(RaiseVisibilityChanged).ToSource(person, x => x.IsAbgang);
        }

        private readonly Lehrer person;
        private readonly Action executed;

        public override string Label
        {
            get { return string.Format("{0} als abgegangen markieren", person.Vollname); }
            // Label is always built from Vollname, so assignments are ignored.
            set { }
        }

        public override Visibility Visibility
        {
            get
            {
                return ( person.IsAbgang ? Visibility.Collapsed : Visibility.Visible);
            }
        }

        protected override void OnExecute()
        {
            // The dialog starts on the current date with the entry whose Id is "11" preselected,
            // or none if no entry has that Id.
            var abgangMitGrundDialogModel = new AbgangMitGrundDialogModel(this, person.Context.Stammdaten.BundeslandInfo, person.Context.Schule.LaufendesSchuljahr.Value)
                                            {
                                                    Datum = DateTime.Now,
                                                    AbgangsgrundCandidates = person.Context.Stammdaten["Abgangsgrund"].Einträge,
                                                    Abgangsgrund = person.Context.Stammdaten["Abgangsgrund"].Einträge.FirstOrDefault(e => e.Id == "11")
                                            };
            // ShowDialog gives a nullable bool; false or null leaves the teacher unchanged and
            // skips executed.
            if (Resolve<IDialogService>().ShowDialog(abgangMitGrundDialogModel)==true)
            {
                person.Abgangsdatum = abgangMitGrundDialogModel.Datum;
                person.Abgangsgrund = abgangMitGrundDialogModel.Abgangsgrund;
                executed();
            }
        }

        private void RaiseLabelChanged()
        {
            RaisePropertyChanged(() => Label);
        }

        private void RaiseVisibilityChanged()
        {
            RaisePropertyChanged(() => Visibility);
        }
    }
}
