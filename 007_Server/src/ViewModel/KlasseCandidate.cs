/*
 * Combo box for picking a Klasse for a SchülerBewegung, with its value bound to bewegung.Klasse.
 * KlasseCandidate wraps one Klasse, or null for "none". KlasseComboBoxModel builds the candidates
 * from the Klasseneinteilung and rebuilds them only when the Klassenstufe differs from the one it
 * cached. KlassenstufeChanged raises CandidatesChanged and a Candidates change, and the handler is
 * unsubscribed in OnDisposing.
 */
namespace RenriNex.ValreRix.Basismodul
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using RenriNex.Bind;
    using RenriNex.ViewModels;

    public class KlasseCandidate : ComboBoxCandidate
    {
        private readonly Klasse klasse;

        public KlasseCandidate(Klasse klasse)
        {
            this.klasse = klasse;
        }

        public override object Value
        {
            get { return this.klasse; }
        }

        public override string DisplayStringCandidate
        {
            get
            {
                // The null candidate reads "[keine]" in the list but an empty string once
                // selected.
                if (this.klasse == null)
                {
                    return "[keine]";
                }

                return this.klasse.Bezeichnung;
            }
        }

        public override string DisplayStringValue
        {
            get
            {
                if (this.klasse == null)
                {
                    return String.Empty;
                }

                return this.klasse.Bezeichnung;
            }
        }
    }

    public class KlasseComboBoxModel : ComboBoxModel
    {
        private readonly SchülerBewegung bewegung;
        private Klassenstufe? klassenstufe;
        private IEnumerable<ComboBoxCandidate> candidates;
        public KlasseComboBoxModel(
            ViewModel owner,
            SchülerBewegung bewegung)
            : base(owner)
        {
            this.bewegung = bewegung;
            this.BindValue().ToSource(bewegung, x => x.Klasse);

            bewegung.KlassenstufeChanged += this.bewegung_KlassenstufeChanged;
        }

        protected override void OnDisposing()
        {
            this.bewegung.KlassenstufeChanged -= this.bewegung_KlassenstufeChanged;
        }

        public event EventHandler CandidatesChanged;

        public override IEnumerable<ComboBoxCandidate> Candidates
        {
            get
            {
                // The cached list is reused until the Klassenstufe differs from the one last used.
                if (this.klassenstufe != this.bewegung.Klasseneinteilung.Klassenstufe)
                {
                    this.klassenstufe = this.bewegung.Klasseneinteilung.Klassenstufe;
                    // A leading null entry comes first, then Klassen sorted by Bezeichnung, so
                    // "5b" and "5a" give [keine], 5a, 5b.
                    this.candidates =
                        new Klasse[] { null }
                        .Concat(this.bewegung.Klasseneinteilung.Klassen.OrderBy(k => k.Bezeichnung))
                        .Select(klasse =>  new KlasseCandidate(klasse)).ToArray();
                }

                return this.candidates;
            }
        }

        private void bewegung_KlassenstufeChanged(object sender, EventArgs e)
        {
            // Both notifications are raised so listeners of either the event or the property
            // refetch Candidates, which then rebuilds the list.
            if (this.CandidatesChanged != null)
            {
                this.CandidatesChanged(this, EventArgs.Empty);
            }

            this.RaisePropertyChanged(new PropertyChangedEventArgs("Candidates"));
        }
    }
}
