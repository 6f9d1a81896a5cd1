/*
 * Represents a guardian and works out, from the current school year's pupil movements, which
 * pupils this person is linked to as father, mother or other guardian. Three inverse collections
 * mirror the pupil-side foreign keys. Kinder loads the matching movements once per instance,
 * through a lazily evaluated query that runs in its own transaction. WeitereBezugspersonen reads
 * Kinder, so its first use also triggers that load, and it gathers the other guardians of those
 * pupils.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenriNex.Entities;
using RenriNex.Remoting.Server;
using System.Data;
using System.ComponentModel;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Diese Klasse beschreibt eine erzieherische Person in der Hierarchie bzw. deren Klassen.
    /// </summary>
    [Serializable, TableName("ErzbPerson"), MemberOrder("Name", "Vorname", "Geburtsdatum", "Adresse_Strasse", "Adresse_PLZ", "Adresse_Ort", "Adresse_Ortsteil")]
    public class ErzbPerson : Person
    {
        /// <summary>
        /// Evaluated at most once per instance, so every later read of Kinder returns the same list
        /// and misses database changes made after the first read; Lazy also keeps an exception
        /// thrown by the query and rethrows it on each read.
        /// </summary>
        private readonly Lazy<System.Collections.Generic.IEnumerable<SchülerBewegung>> kinder;

        /// <summary>
        /// Backing lists for the three one-to-many relations declared below; each starts empty.
        /// </summary>
        ItemCollection<Schüler> schülersAlsVater = new ItemCollection<Schüler>();
        ItemCollection<Schüler> schülersAlsMutter = new ItemCollection<Schüler>();
        ItemCollection<Schüler> schülersAlsSonstige = new ItemCollection<Schüler>();
        
        protected ErzbPerson()
        {
            // The lambda captures this and the instance's Context, and it runs only on the first
            // read of Kinder, not at construction.
            this.kinder = new Lazy<System.Collections.Generic.IEnumerable<SchülerBewegung>>(() =>
            {
                using (var tx = Context.BeginTransaction(IsolationLevel.ReadCommitted))
                {
                    // All three queries use one filter, movements whose pupil has this person as
                    // mother, father or other, and differ only in their Fetch paths; the lists
                    // from the first two are discarded and only the third is returned.
                    tx.QuerySchülerBewegungenAktuellDesSchuljahres().Where(bew => bew.Schüler.Mutter == this || bew.Schüler.Vater == this || bew.Schüler.Sonstige == this).Fetch(bew => bew.Klasse).Fetch(bew => bew.Schüler).ThenFetch(s => s.Adresse).Fetch(bew => bew.Schüler).ThenFetch(s => s.FotoBitmap).ToList();
                    tx.QuerySchülerBewegungenAktuellDesSchuljahres().Where(bew => bew.Schüler.Mutter == this || bew.Schüler.Vater == this || bew.Schüler.Sonstige == this).Fetch(bew => bew.Schüler).ThenFetch(s => s.Mutter).ThenFetch(e => e.Adresse).Fetch(bew => bew.Schüler).ThenFetch(s => s.Vater).ThenFetch(e => e.Adresse).ToList();
                    return
                        tx.QuerySchülerBewegungenAktuellDesSchuljahres().Where(bew => bew.Schüler.Mutter == this || bew.Schüler.Vater == this || bew.Schüler.Sonstige == this).Fetch(bew => bew.Schüler).ThenFetch(s => s.Mutter).ThenFetch(e => e.FotoBitmap).Fetch(bew => bew.Schüler).ThenFetch(s => s.Vater).ThenFetch(e => e.FotoBitmap).Fetch(bew => bew.Schüler).ThenFetch(s => s.Sonstige).ThenFetch(e => e.FotoBitmap).ToList();
                }
            });
        }
        
        #region Beziehungen

        /// <summary>
        /// Die Schüler, die diese Person als Vater haben
        /// </summary>
        [OneToManyMember("FK_Schueler_ErzbVater", ColumnName="ErzbVater"), Browsable(false)]
        public virtual ItemCollection<Schüler> SchülersAlsVater
        {
            get { return schülersAlsVater; }
        }

        /// <summary>
        /// Die Schüler, die diese Person als Mutter haben
        /// </summary>
        [OneToManyMember("FK_Schueler_ErzbMutter", ColumnName="ErzbMutter"), Browsable(false)]
        public virtual ItemCollection<Schüler> SchülersAlsMutter
        {
            get { return schülersAlsMutter; }
        }

        /// <summary>
        /// Die Schüler, die diese Person als Sonstige haben
        /// </summary>
        [OneToManyMember("FK_Schueler_ErzbSonstige", ColumnName="ErzbSonstige"), Browsable(false)]
        public virtual ItemCollection<Schüler> SchülersAlsSonstige
        {
            get { return schülersAlsSonstige; }
        }

        /// <summary>
        /// Die Kinder des Bezugspersons. Performt die Abfrage einmalig aus der DB.
        /// </summary>
        [PropertyMember, Browsable(false)]
        public virtual IEnumerable<SchülerBewegung> Kinder
        {
            get
            {
                return this.kinder.Value;
            }
        }

        /// <summary>
        /// weitere Personen mit Beziehung zu dieser
        /// </summary>
        [PropertyMember, Browsable(false)]
        public virtual IEnumerable<ErzbPerson> WeitereBezugspersonen
        {
            get
            {
                List<ErzbPerson> person = new List<ErzbPerson>();
                // Example: if this person is the father of two pupils who share mother M, and one
                // of them also has other guardian S, the result is M then S, each once.
                foreach (SchülerBewegung kind in Kinder)
                {
                    Schüler schüler = kind.Schüler;
                    // A candidate must be non-null, not this person and not already listed; order
                    // follows the pupils, then Vater, Mutter, Sonstige.
                    if (schüler.Vater != null && schüler.Vater != this && !person.Contains(schüler.Vater))
                        person.Add(schüler.Vater);
                    if (schüler.Mutter != null && schüler.Mutter != this && !person.Contains(schüler.Mutter))
                        person.Add(schüler.Mutter);
                    if (schüler.Sonstige != null && schüler.Sonstige != this && !person.Contains(schüler.Sonstige))
                        person.Add(schüler.Sonstige);
                }

                return person.ToArray();
            }
        }

        #endregion
    }
}
