/*
 * Stores one teacher's per-year movement data, such as weekly hour figures, the Dienstbezeichnung
 * and taught hours. The generic Person property of MitarbeiterBewegung maps onto the typed Lehrer
 * reference. The constructor forwards each Lehrer change as a person change, so code watching the
 * base event also sees it. Delete removes the owned Abwesenheiten before the record itself.
 * Reading IsValid discards absences that carry no data at all.
 */
using System;
using System.ComponentModel;
using System.Linq;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    [TableName("LehrerBewegung")]
    public class LehrerBewegung : MitarbeiterBewegung
    {
        protected LehrerBewegung()
        {
            // Wired in the constructor so every instance forwards Lehrer changes to
            // OnPersonChanged, including changes made through the Person setter.
            this.LehrerChanged += delegate(object sender, EventArgs e) { this.OnPersonChanged(e); };
        }

        public override void Delete()
        {
            // Works on a ToArray snapshot, because each abw.Delete may change Abwesenheiten while
            // it runs.
            foreach (Abwesenheit abw in Abwesenheiten.ToArray())
            {
                abw.Delete();
            }
            base.Delete();
        }

        public override Person Person
        {
            get { return this.Lehrer; }
            // The cast accepts null but throws InvalidCastException for a Person that is not a
            // Lehrer.
            set { this.Lehrer = (Lehrer)value; }
        }
        private Lehrer lehrer;
        [ManyToOneMember("FK_LehrerBewegung_Lehrer", Fetch = true)]
        public virtual Lehrer Lehrer
        {
            get { return lehrer; }
            set { Set(() => Lehrer, ref lehrer, value); }
        }
        public virtual event EventHandler LehrerChanged
        {
            add { Events.AddHandler(() => Lehrer, value); }
            remove { Events.RemoveHandler(() => Lehrer, value); }
        }

        private decimal? regelpflichtstundenzahl;
        [ColumnMember]
        public virtual decimal? Regelpflichtstundenzahl
        {
            get { return regelpflichtstundenzahl; }
            set { Set(() => Regelpflichtstundenzahl, ref regelpflichtstundenzahl, value); }
        }
        public virtual event EventHandler RegelpflichtstundenzahlChanged
        {
            add { Events.AddHandler(() => Regelpflichtstundenzahl, value); }
            remove { Events.RemoveHandler(() => Regelpflichtstundenzahl, value); }
        }

        private decimal? pflichtstundenzahl;
        [ColumnMember]
        public virtual decimal? Pflichtstundenzahl
        {
            get { return pflichtstundenzahl; }
            set { Set(() => Pflichtstundenzahl, ref pflichtstundenzahl, value); }
        }
        public virtual event EventHandler PflichstundenzahlChanged
        {
            add { Events.AddHandler(() => Pflichtstundenzahl, value); }
            remove { Events.RemoveHandler(() => Pflichtstundenzahl, value); }
        }

        private decimal? bezahlte_Mehrarbeit;
        [ColumnMember(DisplayName="Bezahlte Mehrarbeit")]
        public virtual decimal? Bezahlte_Mehrarbeit
        {
            get { return bezahlte_Mehrarbeit; }
            set { Set(() => Bezahlte_Mehrarbeit, ref bezahlte_Mehrarbeit, value); }
        }
        public virtual event EventHandler Bezahlte_MehrarbeitChanged
        {
            add { Events.AddHandler(() => Bezahlte_Mehrarbeit, value); }
            remove { Events.RemoveHandler(() => Bezahlte_Mehrarbeit, value); }
        }

        private string amtsbezeichnung = null;
        /// <summary>
        /// The display name differs from the property and column name.
        /// </summary>
        [ColumnMember(50, DisplayName = "Dienstbezeichnung")]
        public virtual string Amtsbezeichnung
        {
            get { return amtsbezeichnung; }
            set { Set(() => Amtsbezeichnung, ref amtsbezeichnung, value); }
        }
        public virtual event EventHandler AmtsbezeichnungChanged
        {
            add { Events.AddHandler(() => Amtsbezeichnung, value); }
            remove { Events.RemoveHandler(() => Amtsbezeichnung, value); }
        }

        private decimal? erteilterUnterrichtPrimar;
        [ColumnMember(DisplayName = "Erteilter Unterricht im Primarbereich")]
        public virtual decimal? ErteilterUnterrichtPrimar
        {
            get { return erteilterUnterrichtPrimar; }
            set { Set(() => ErteilterUnterrichtPrimar, ref erteilterUnterrichtPrimar, value); }
        }
        public virtual event EventHandler ErteilterUnterrichtPrimarChanged
        {
            add { Events.AddHandler(() => ErteilterUnterrichtPrimar, value); }
            remove { Events.RemoveHandler(() => ErteilterUnterrichtPrimar, value); }
        }

        private decimal? erteilterUnterrichtSchulKiGa;
        [ColumnMember(DisplayName = "Erteilter Unterricht im SchulKiGa")]
        public virtual decimal? ErteilterUnterrichtSchulKiGa
        {
            get { return erteilterUnterrichtSchulKiGa; }
            set { Set(() => ErteilterUnterrichtSchulKiGa, ref erteilterUnterrichtSchulKiGa, value); }
        }
        public virtual event EventHandler ErteilterUnterrichtSchulKiGaChanged
        {
            add { Events.AddHandler(() => ErteilterUnterrichtSchulKiGa, value); }
            remove { Events.RemoveHandler(() => ErteilterUnterrichtSchulKiGa, value); }
        }


        /// <summary>
        /// If base.IsValid fails, nothing is pruned. Otherwise it always returns true after
        /// pruning.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                if (base.IsValid)
                {
                    foreach (Abwesenheit abw in Abwesenheiten.ToArray())
                    {
                        // An absence is deleted only when VonDatum, BisDatum and Grund are all
                        // missing. For example, an entry with only a Grund is kept.
                        if (!abw.VonDatum.HasValue)
                            if (!abw.BisDatum.HasValue)
                                if (abw.Grund == null)
                                    abw.Delete();
                    }
                    return true;
                }
                return false;
            }
        }
    }
}
