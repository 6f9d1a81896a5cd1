/*
 * Holds a pupil's meal count for one period inside a yearly record whose Anzahl string has 31
 * character slots per month. The factories below load records, pupils and school-year movements in
 * bulk and build one instance per pupil. Setting Anzahl rewrites the slots of the period and
 * raises AnzahlChanged. CreateRechnung and KorrigiereRechnung copy pupil, payer, class, subsidy
 * and count data into an invoice.
 */
using RenriNex.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// stellt die mahlzeitenausgabe einer klasse oder eines schülers während eines zeitraumes dar.
    /// erlaubt es die anzahl zu setzen oder einen abgleich zwischen zeiträumen herzustellen.
    /// </summary>
    public class ZeitraumMahlzeitenausgabe
    {
        private readonly Zeitraum zeitraum;
        private readonly ErfassungszeitraumCollection erfassungszeiträume;
        private readonly Schüler schüler;
        private readonly SchülerBewegung bewegung;
        /// <summary>
        /// Slot index is (month-1)*31 + day-1, e.g. 5 March gives 2*31+4 = 66; the year string has
        /// 31*12 = 372 slots.
        /// </summary>
        private readonly int start;
        private readonly int end;
        /// <summary>
        /// Marker characters in the Anzahl string: LEER for a slot with no entry and ZEITRAUM for
        /// the days of a multi-day period before its last day. MAX is the upper bound for a count.
        /// </summary>
        public const char LEER = 'ÿ';
        public const char MAX = 'È';
        public const char ZEITRAUM = 'É';

        /// <summary>
        /// Not readonly, because the Anzahl setter creates and assigns a record when none was
        /// given.
        /// </summary>
        private Mahlzeitenausgabe ausgabe;

        public ZeitraumMahlzeitenausgabe( Zeitraum zeitraum, Schüler schüler, Mahlzeitenausgabe ausgabe, SchülerBewegung bewegung, ErfassungszeitraumCollection erfassungszeiträume = null )
        {
            // Slot indices carry no year, so the period must stay in one year and a given record
            // must belong to it.
            if( zeitraum.Start.Year != zeitraum.End.Year )
                throw new ArgumentException( "zeitraum" );
            if( ausgabe != null && ausgabe.Jahr != zeitraum.Start.Year )
                throw new ArgumentException( "ausgabe" );
            this.zeitraum = zeitraum;
            this.erfassungszeiträume = erfassungszeiträume;
            this.schüler = schüler;
            this.ausgabe = ausgabe;
            this.bewegung = bewegung;
            start = ( zeitraum.Start.Month - 1 ) * 31 + zeitraum.Start.Day - 1;
            end = ( zeitraum.End.Month - 1 ) * 31 + zeitraum.End.Day - 1;
        }

        public Schüler Schüler { get { return schüler; } }
        public SchülerBewegung Bewegung { get { return bewegung; } }

        public Klasse Klasse
        {
            get
            {
                // Without a movement there is no class, so null is returned.
                if( bewegung == null )
                    return null;
                return bewegung.Klasse;
            }
        }

        public bool CanSetAnzahl
        {
            get
            {
                // False whenever no ErfassungszeitraumCollection was passed, as with the factory
                // overload taking pupil references; the Anzahl setter then always throws.
                return erfassungszeiträume != null && erfassungszeiträume.IsCompatible( zeitraum );
            }
        }

        /// <summary>
        /// Liefert oder bestimmt die Anzahl der Mahlzeiten während diesem Zeitraum.
        /// </summary>
        public Nullable<int> Anzahl
        {
            get
            {
                // Reading delegates the lookup for the period to the record; without a record the
                // count is null, not zero.
                if( ausgabe != null )
                    return ausgabe.GetAnzahl( zeitraum );
                return default( Nullable<int> );
            }
            set
            {
                // Both checks run before a record is created, so a rejected value leaves no new
                // record behind.
                if(!CanSetAnzahl)
                    throw new ArgumentException( "im zeitraum existiert bereits eine erfassung" );
                // A null value compares false here and is allowed; below it blanks the period's
                // slots.
                if( value > (int)MAX )
                    throw new ArgumentException( string.Format( "Der Wert für die Anzahl der Essen darf {0} nicht überschreiten", MAX ) );
                if(ausgabe == null)
                {
                    ausgabe = schüler.Context.Create<Mahlzeitenausgabe>();
                    ausgabe.Schüler = schüler;
                    ausgabe.Jahr = zeitraum.Start.Year;
                }
                // Rebuilds the whole year string. Slots outside the period are copied from the old
                // string, or set to LEER if the record has none yet.
                var values = new char[31 * 12];
                for( int i = 0; i < 31 * 12; i++ )
                {
                    values[ i ] = LEER;
                    // With Taggleich set, only the start day's slot changes: it gets the count as
                    // a char, or stays LEER when value is null.
                    if(zeitraum.Taggleich)
                    {
                        if(i == ( zeitraum.Start.Month - 1 ) * 31 + zeitraum.Start.Day - 1)
                        {
                            if( value.HasValue )
                                values[ i ] = (char) value.Value;
                        }
                        else if( ausgabe.Anzahl != null )
                            values[ i ] = ausgabe.Anzahl[ i ];
                    }
                    else
                    {
                        // Otherwise the days from start up to end get ZEITRAUM and the last day
                        // holds the count. For example, 30 Jan to 2 Feb marks slots 29 to 31 and
                        // stores the count in slot 32. A null value blanks the range with LEER.
                        // Each month has 31 slots, so a range past a short month's end marks its
                        // unused slots too.
                        if(i >= start && i < end)
                        {
                            values[ i ] = value.HasValue ? ZEITRAUM : LEER;
                        }
                        else if(i == end)
                        {
                            values[ i ] = value.HasValue ? (char) value.Value : LEER;
                        }
                        else if( ausgabe.Anzahl != null )
                            values[ i ] = ausgabe.Anzahl[ i ];
                    }
                }
                // The event fires only after the new string is stored, so handlers read the new
                // value.
                ausgabe.Anzahl = new string( values );
                AnzahlChanged.InvokeSafe( this );
            }
        }

        public event EventHandler AnzahlChanged;

        /// <summary>
        /// Erzeugt eine neue Rechnung für den Schüler dieses datensatzes.
        /// Diese entspricht der anzahl essen an diesem tag.
        /// </summary>
        /// <param name="abrechnungszeitraum">der abrechnungszeitraum der rechnung</param>
        /// <param name="rechnungNrPräfix">das prefix für die rechnungsnummer</param>
        /// <param name="rechnungNrInt">ein identifizierende rechnungsnummer int</param>
        /// <param name="rechnungsdatum">das Rechnungsdatum</param>
        /// <returns>die rechnung</returns>
        public Rechnung CreateRechnung( Abrechnungszeitraum abrechnungszeitraum, string rechnungNrPräfix, int rechnungNrInt, DateTime rechnungsdatum )
        {
            // The invoice is created in the billing period's context. Pupil and payer names and
            // address are copied as values at this moment. The number text is the prefix followed
            // by the integer, e.g. "M" and 17 give "M17".
            Rechnung rechnung = abrechnungszeitraum.Context.Create<Rechnung>();
            rechnung.Abrechnungszeitraum = abrechnungszeitraum;
            rechnung.Schüler = this.schüler;
            rechnung.SchülerName = this.schüler.Name;
            rechnung.SchülerVorname = this.schüler.Vorname;
            rechnung.RechnungNrInt = rechnungNrInt;
            rechnung.RechnungNr = string.Format( "{0}{1}", rechnungNrPräfix, rechnungNrInt );
            rechnung.Rechnungsdatum = rechnungsdatum;
            rechnung.Vertragsgegenstand = this.Schüler.MahlzeitenVertragsgegenstand;
            ErzbPerson zahlPflicht = this.schüler.MahlzeitenZahlungspflichtiger;
            rechnung.ZahlGeschlecht = zahlPflicht.Geschlecht;
            rechnung.ZahlName = zahlPflicht.Name;
            rechnung.ZahlVorname = zahlPflicht.Vorname;
            rechnung.ZahlOrt = zahlPflicht.Adresse.Ort;
            rechnung.ZahlPLZ = zahlPflicht.Adresse.PLZ;
            rechnung.ZahlStraße = zahlPflicht.Adresse.Strasse;
            rechnung.Grundpreis = abrechnungszeitraum.Grundpreis;
            rechnung.EigenanteilGrundpreis = abrechnungszeitraum.EigenanteilGrundpreis;
            // Anzahl is read for this object's own period, not the billing period.
            rechnung.Anzahl = Anzahl;
            
            // Takes the first subsidy, in collection order, whose period passes the billing
            // period's IsInZeitraum check; without one the Übernahme fields keep their defaults.
            Mahlzeitenzuschuss zuschuss = this.schüler.Mahlzeitenzuschüsse.FirstOrDefault( z => z.Zeitraum != null && abrechnungszeitraum.Zeitraum.IsInZeitraum( z.Zeitraum ) );
            if ( zuschuss != null ) {
              rechnung.ÜbernahmeVon = zuschuss.Von;
              rechnung.ÜbernahmeBis = zuschuss.Bis;
            }
            // Class level and parallel mark are set only when both a movement and its class exist.
            if( Bewegung != null && Bewegung.Klasse != null )
            {
                rechnung.KlasseStufe = Bewegung.Klasse.Stufe;
                rechnung.KlasseParallelkennung = Bewegung.Klasse.Parallelkennung;
            }
            return rechnung;
        }

        /// <summary>
        /// Passt eine Rechnung an den gegebenen Zeitraum an.
        /// </summary>
        /// <param name="zeitraum">der zeitraum</param>
        /// <param name="rechnung">die rechnung</param>
        public void KorrigiereRechnung(Zeitraum zeitraum, Rechnung rechnung )
        {
            // Refreshes an existing invoice in place; number, date, billing period and prices are
            // left untouched.
            rechnung.Schüler = this.schüler;
            rechnung.SchülerName = this.schüler.Name;
            rechnung.SchülerVorname = this.schüler.Vorname;
            rechnung.Vertragsgegenstand = this.Schüler.MahlzeitenVertragsgegenstand;
            ErzbPerson zahlPflicht = this.schüler.MahlzeitenZahlungspflichtiger;
            rechnung.ZahlGeschlecht = zahlPflicht.Geschlecht;
            rechnung.ZahlName = zahlPflicht.Name;
            rechnung.ZahlVorname = zahlPflicht.Vorname;
            rechnung.ZahlOrt = zahlPflicht.Adresse.Ort;
            rechnung.ZahlPLZ = zahlPflicht.Adresse.PLZ;
            rechnung.ZahlStraße = zahlPflicht.Adresse.Strasse;
            rechnung.Anzahl = Anzahl;
            // Subsidy matching uses the given zeitraum, while Anzahl above uses this object's
            // period. Unlike CreateRechnung, a missing subsidy clears both Übernahme fields, so
            // earlier values do not survive.
            Mahlzeitenzuschuss zuschuss = this.schüler.Mahlzeitenzuschüsse.FirstOrDefault( z => z.Zeitraum != null && zeitraum.IsInZeitraum( z.Zeitraum ) );
            if ( zuschuss != null ) {
              rechnung.ÜbernahmeVon = zuschuss.Von;
              rechnung.ÜbernahmeBis = zuschuss.Bis;
            } else {
              rechnung.ÜbernahmeVon = null;
              rechnung.ÜbernahmeBis = null;
            }
            if( Bewegung != null && Bewegung.Klasse != null )
            {
                rechnung.KlasseStufe = Bewegung.Klasse.Stufe;
                rechnung.KlasseParallelkennung = Bewegung.Klasse.Parallelkennung;
            }
            else
            {
                // Without a movement or class, KlasseParallelkennung is reset to null.
                rechnung.KlasseParallelkennung = null;
            }
        }
    }

    /// <summary>
    /// Builds ZeitraumMahlzeitenausgabe objects for one period from bulk queries in a transaction,
    /// matching records and movements to pupils in memory.
    /// </summary>
    public class ZeitraumMahlzeitenausgabeFactory
    {


        /// <summary>
        /// One object is built per pupil found for the given references, using the school year that
        /// contains zeitraum.End. No ErfassungszeitraumCollection is passed, so CanSetAnzahl is
        /// false for all results.
        /// </summary>
        public IEnumerable<ZeitraumMahlzeitenausgabe> CreateFromZeitraum( ItemContextTransaction<BasisItemContext> tx, Zeitraum zeitraum, IEnumerable<RenriNex.Entities.ItemReference> schülerReferences )
        {
            if( zeitraum.Start.Year != zeitraum.End.Year )
                throw new ArgumentException( "zeitraum" );

            var schülerIds = schülerReferences.Select( reference => reference.Id ).ToList();

            var schülers = BasisItemContextTransaction.Query<Schüler>( tx ).Where( s => schülerIds.Contains( s.Id ) ).ToList();
            var ausgaben = BasisItemContextTransaction.Query<Mahlzeitenausgabe>( tx ).Where( a => a.Jahr == zeitraum.Start.Year && schülerIds.Contains( a.Schüler.Id ) ).ToList();

            var schuljahr = tx.Context.BundeslandInfo.GetSchuljahrByDate( zeitraum.End );
            var bewegungen = BasisItemContextTransaction.Query<SchülerBewegung>( tx ).Where( bew => bew.Schuljahr == schuljahr ).Fetch( bew => bew.Schüler ).ThenFetch( s => s.Adresse ).Fetch( bew => bew.Klasse ).ToList();

            // Not materialized, so every enumeration creates new objects. SingleOrDefault throws
            // if a pupil has two records for the year or two movements in the school year; with
            // none the argument is null.
            return schülers.Select( s => new ZeitraumMahlzeitenausgabe(
                zeitraum,
                s,
                ausgaben.SingleOrDefault( a => a.Schüler == s ),
                bewegungen.SingleOrDefault( bew => bew.Schüler == s ) ) );
        }

        public IEnumerable<ZeitraumMahlzeitenausgabe> CreateFromZeitraum( ItemContextTransaction<BasisItemContext> tx, Zeitraum zeitraum )
        {
            ErfassungszeitraumCollection erfassungszeiträume;
            // For callers that do not need the collection; the out value is discarded.
            return CreateFromZeitraum( tx, zeitraum, out erfassungszeiträume );
        }

        public IEnumerable<ZeitraumMahlzeitenausgabe> CreateFromZeitraum( ItemContextTransaction<BasisItemContext> tx, Zeitraum zeitraum, out ErfassungszeitraumCollection erfassungszeiträume )
        {
            if( zeitraum.Start.Year != zeitraum.End.Year )
                throw new ArgumentException( "zeitraum" );

            // Records of the year are loaded for all pupils. The collection below is built from
            // this full set and shared by every returned object, which lets their CanSetAnzahl
            // check the period.
            var mahlzeitenausgaben = BasisItemContextTransaction.Query<Mahlzeitenausgabe>( tx )
                .Fetch( ausgabe => ausgabe.Schüler ).ThenFetch( schüler => schüler.Adresse )
                .Where( ausgabe => ausgabe.Jahr == zeitraum.Start.Year ).ToList();


            var erfzr = new ErfassungszeitraumCollection( mahlzeitenausgaben );
            erfassungszeiträume = erfzr;

            var schuljahr = tx.Context.BundeslandInfo.GetSchuljahrByDate( zeitraum.End );
            var bewegungen = BasisItemContextTransaction.Query<SchülerBewegung>( tx ).Where( bew => bew.Schuljahr == schuljahr ).Fetch( bew => bew.Schüler ).ThenFetch( s => s.Adresse ).Fetch( bew => bew.Klasse ).ToList();

            // A pupil is included if a record already has an entry for the period. A pupil is also
            // included if the pupil has a movement in the school year, had not left before
            // zeitraum.Start and takes part in meals in the period. Union already removes
            // duplicate pupils, and ToList materializes the result once.
            return
                (from schüler in
                  (from ausgabe in mahlzeitenausgaben where ausgabe.IsErfasst( zeitraum ) select ausgabe.Schüler).Union(
                     from bew in bewegungen
                     where ( bew.Schüler.Abgangsdatum == null || bew.Schüler.Abgangsdatum >= zeitraum.Start ) && bew.Schüler.MahlzeitenNimmtTeilInZeitraum( zeitraum )
                     select bew.Schüler ).Distinct().ToList()
                 select new ZeitraumMahlzeitenausgabe(
                     zeitraum,
                     schüler,
                     mahlzeitenausgaben.SingleOrDefault( ausgabe => ausgabe.Schüler == schüler ),
                     bewegungen.SingleOrDefault( bew => bew.Schüler == schüler ),
                     erfzr ) ).ToList();
        }
    }
}
