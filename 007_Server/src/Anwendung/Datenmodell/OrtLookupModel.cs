/*
 * Two string lookups bind a person's address fields Ort and Ortsteil to candidate lists from the
 * address database in the person's context. Each lookup listens to its address change event to
 * refresh its text. It also listens to the person's Deleting event, and removes its handlers on
 * deletion or when disposing. Choosing an Ortsteil can also fill in Ort and PLZ from the database.
 */
using System;
using System.Collections.Generic;
using RenriNex.ViewModels;
using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
    public class OrtLookupModel : StringLookupModel
    {
        private readonly IEnumerable<String> orte;
        private readonly Person person;
        private readonly IAdressdatenbank adressdatenbank;

        public OrtLookupModel(ViewModel owner, Person person) : base(owner, person.Adresse.Ort)
        {
            this.person = person;
            this.adressdatenbank = this.person.Context.Stammdaten;
            // GetOrte is called once here. The OrderBy is deferred, so the ordering is applied
            // each time the candidates are enumerated.
            this.orte = this.adressdatenbank.GetOrte().OrderBy(o => o);

            this.person.Adresse.OrtChanged += Adresse_OrtChanged;
            this.person.Deleting += person_Deleting;
        }

        protected override void OnDisposing()
        {
            this.person.Deleting -= person_Deleting;

            // The address may be gone by this point, so the Ort handler is removed only while it
            // still exists.
            if (this.person.Adresse != null)
                this.person.Adresse.OrtChanged -= Adresse_OrtChanged;
        }

        protected override string Model
        {
            get { return this.person.Adresse.Ort; }
            set { this.person.Adresse.Ort = value; }
        }

        protected override IEnumerable<String> GetCandidates()
        {
            return orte;
        }

        /// <summary>
        /// Once the person is being deleted, both handlers are removed, so later address changes no
        /// longer reach this lookup.
        /// </summary>
        void person_Deleting(object sender, EventArgs e)
        {
            this.person.Deleting -= person_Deleting;
            this.person.Adresse.OrtChanged -= Adresse_OrtChanged;
        }

        void Adresse_OrtChanged(object sender, EventArgs e)
        {
            base.UpdateText();
        }
    }

    public class OrtsteilLookupModel : StringLookupModel
    {
        private readonly Person person;
        private readonly IAdressdatenbank adressdatenbank;

        public OrtsteilLookupModel(ViewModel owner, Person person) : base(owner, person.Adresse.Ortsteil)
        {
            this.person = person;
            this.adressdatenbank = this.person.Context.Stammdaten;

            this.person.Adresse.OrtsteilChanged += Adresse_OrtsteilChanged;
            this.person.Deleting += person_Deleting;
        }

        protected override void OnDisposing()
        {
            this.person.Deleting -= person_Deleting;

            if (this.person.Adresse != null)
                this.person.Adresse.OrtsteilChanged -= Adresse_OrtsteilChanged;
        }

        protected override string Model
        {
            get { return this.person.Adresse.Ortsteil; }
            set
            {
                // An unchanged value skips everything, so setting the same district again triggers
                // no database lookups.
                if (this.person.Adresse.Ortsteil != value)
                {
                    this.person.Adresse.Ortsteil = value;

                    // Ort is derived from the district only when it is empty or blank; an existing
                    // Ort is kept.
                    if (String.IsNullOrWhiteSpace(this.person.Adresse.Ort))
                        this.person.Adresse.Ort = this.adressdatenbank.GetOrtByOrtsteil(value);

                    IEnumerable<String> plzs = this.adressdatenbank.GetPlzsByStrasseAndHausnummerAndOrtsteil(
                        this.person.Adresse.StrasseOhneHausnummer, this.person.Adresse.Hausnummer, this.person.Adresse.Ortsteil);

                    // PLZ is filled only when street, house number and district match exactly one
                    // PLZ and none is entered yet. Two matches, or an existing PLZ, leave it as it
                    // is.
                    if (plzs.Count() == 1 && String.IsNullOrEmpty(this.person.Adresse.PLZ))
                        this.person.Adresse.PLZ = plzs.First();
                }
            }
        }

        protected override IEnumerable<String> GetCandidates()
        {
            // When the school flag is true and Ort is empty or equals that city name, districts
            // are found by street; otherwise they are found by Ort. A null flag counts as not
            // true.
            if (this.person.Context.Schule.IsSaarbruecken == true &&
                        (String.IsNullOrEmpty(this.person.Adresse.Ort) || this.person.Adresse.Ort == "Saarbrücken"))
                return this.adressdatenbank.GetOrtsteileByStrasse(this.person.Adresse.StrasseOhneHausnummer).OrderBy(o => o);
            else
                return this.adressdatenbank.GetOrtsteileByOrt(this.person.Adresse.Ort).OrderBy(x => x);
        }

        void person_Deleting(object sender, EventArgs e)
        {
            this.person.Deleting -= person_Deleting;
            this.person.Adresse.OrtsteilChanged -= Adresse_OrtsteilChanged;
        }

        private void Adresse_OrtsteilChanged(object sender, EventArgs e)
        {
            base.UpdateText();
        }
    }
}
