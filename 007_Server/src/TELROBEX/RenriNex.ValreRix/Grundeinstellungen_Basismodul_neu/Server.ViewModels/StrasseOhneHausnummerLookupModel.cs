/*
 * Lookup model for a person's street-without-house-number field. Model reads and writes
 * Adresse.StrasseOhneHausnummer. Candidates come from the address database for the address's
 * current Ortsteil, sorted alphabetically. The displayed text is refreshed whenever that field
 * changes. Event subscriptions are removed when the person is deleted or the model is disposed.
 */
using RenriNex.Entities;
using RenriNex.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
    public class StrasseOhneHausnummerLookupModel : StringLookupModel
    {
        public StrasseOhneHausnummerLookupModel(
            ViewModel owner,
            Person person
            )
            : base(
                  owner,
                  person.Adresse.StrasseOhneHausnummer
                  )
        {
            this.person = person;
            // The address database is taken from the person's context once, at construction.
            this.adressdatenbank = this.person.Context.Stammdaten;

            this.person.Adresse.StrasseOhneHausnummerChanged += this.Adresse_StrasseOhneHausnummerChanged;
            this.person.Deleting += this.person_Deleting;
        }


        private void person_Deleting(object sender, EventArgs e)
        {
            // Both handlers are detached when the person is deleted.
            this.person.Deleting -= this.person_Deleting;
            this.person.Adresse.StrasseOhneHausnummerChanged -= this.Adresse_StrasseOhneHausnummerChanged;
        }

        protected override void OnDisposing()
        {
            this.person.Deleting -= this.person_Deleting;
            // Unlike person_Deleting, this checks that Adresse is still present before detaching.
            if (this.person.Adresse != null)
            {
                this.person.Adresse.StrasseOhneHausnummerChanged -= this.Adresse_StrasseOhneHausnummerChanged;
            }
        }

        protected override string Model
        {
            get
            {
                return this.person.Adresse.StrasseOhneHausnummer;
            }
            set
            {
                this.person.Adresse.StrasseOhneHausnummer = value;
            }
        }

        protected override IEnumerable<string> GetCandidates()
        {
            // Uses Ortsteil as it is at call time, so candidates follow a change of district.
            return
                from o in this.adressdatenbank.GetStrasseByOrtsteil(this.person.Adresse.Ortsteil)
                orderby o
                select o;
        }


        private readonly Person person;
        private readonly IAdressdatenbank adressdatenbank;

        private void Adresse_StrasseOhneHausnummerChanged(object sender, EventArgs e)
        {
            // Re-syncs the displayed text on every change of the street field, including changes
            // made outside this model.
            this.UpdateText();
        }
    }
}
