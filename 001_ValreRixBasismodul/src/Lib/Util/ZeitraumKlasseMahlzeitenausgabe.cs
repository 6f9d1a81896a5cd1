/*
 * Builds one object per class of a school year that has a Stufe, pairing the period with that
 * class and its pupils' meal records. Classes, movements and records are loaded in bulk queries
 * inside the transaction, and all matching is done in memory.
 */
using RenriNex.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
    public class ZeitraumKlasseMahlzeitenausgabeFactory
    {

        public IEnumerable<ZeitraumKlasseMahlzeitenausgabe> CreateFromZeitraum( ItemContextTransaction<BasisItemContext> tx, Zeitraum zeitraum )
        {
            BasisItemContext ctx = tx.Context;
            // The period must lie in one calendar year and one school year; Dec 20 to Jan 10 fails
            // the first check.
            if( zeitraum.Start.Year != zeitraum.End.Year )
                throw new ArgumentException( "zeitraum" );
            if( ctx.BundeslandInfo.GetSchuljahrByDate( zeitraum.Start ) != ctx.BundeslandInfo.GetSchuljahrByDate( zeitraum.End ) )
                throw new ArgumentException( "zeitraum nicht innerhalb eines Schuljahres" );
            var schuljahr = ctx.BundeslandInfo.GetSchuljahrByDate( zeitraum.End );

            var klassen = BasisItemContextTransaction.Query<Klasse>( tx )
                .Where( k => k.Schuljahr == schuljahr && k.Stufe != default( Nullable<Klassenstufe> ) ).ToList();

            var bewegungen = BasisItemContextTransaction.Query<SchülerBewegung>( tx ).Where( bew => bew.Schuljahr == schuljahr && bew.Klasse != null && bew.Klasse.Stufe != default( Nullable<Klassenstufe> ) )
                .Fetch( bew => bew.Schüler )
                .ToList();

            foreach( var klasse in klassen )
            {
                // Each class's SchülerBewegungenAlle is replaced with exactly the loaded movements
                // whose Klasse is that instance, which may be empty.
                klasse.SchülerBewegungenAlle.Override( new System.Collections.ObjectModel.ObservableCollection<SchülerBewegung>((from bew in bewegungen where bew.Klasse == klasse select bew).ToList() ) );
            }

            var schülers = (from bew in bewegungen select bew.Schüler).ToList();
            var mahlzeitenausgaben = BasisItemContextTransaction.Query<Mahlzeitenausgabe>( tx ).Where( ausgabe => schülers.Contains( ausgabe.Schüler ) ).ToList();

            // A record is listed under every class in which its pupil has a movement, since the
            // filter compares against the overridden movement list.
            return klassen.Select( k =>
                new ZeitraumKlasseMahlzeitenausgabe( zeitraum,
                    k,
                    mahlzeitenausgaben.Where( ausgabe => k.SchülerBewegungenAlle.Select( bew => bew.Schüler ).Contains( ausgabe.Schüler ) ) ) ).ToList();
        }

    }

}
