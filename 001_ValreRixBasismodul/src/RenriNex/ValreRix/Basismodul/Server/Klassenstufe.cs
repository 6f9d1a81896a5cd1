using System;
using System.Collections.Generic;
using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Klassenstufe einer Grundschule: Bewerber (noch nicht eingeschult, Wert 0) und die Stufen 1 bis 4 (<see cref="Max"/>).
    /// </summary>
    [Serializable]
    public struct Klassenstufe : IComparable<Klassenstufe>, IComparable
    {
        public static readonly Klassenstufe Bewerber = new Klassenstufe(0);
        public static readonly Klassenstufe Eins = new Klassenstufe(1);
        public static readonly Klassenstufe Zwei = new Klassenstufe(2);
        public static readonly Klassenstufe Drei = new Klassenstufe(3);
        public static readonly Klassenstufe Vier = new Klassenstufe(4);

        /// <summary>Die höchste Klassenstufe.</summary>
        public static readonly Klassenstufe Max = Vier;

        /// <summary>Die Stufe neu angelegter Klassen des kommenden Schuljahrs (die Eingangsklasse).</summary>
        public static readonly Klassenstufe Klasse05 = Eins;

        /// <summary>Alle Klassenstufen, Bewerber zuerst.</summary>
        public static IEnumerable<Klassenstufe> All => Enumerable.Range(0, Max.Wert + 1).Select(i => new Klassenstufe(i));

        private readonly int wert;

        public Klassenstufe(int wert)
        {
            this.wert = wert;
        }

        /// <summary>Liest die Zeichenfolge von <see cref="ToString"/>.</summary>
        public Klassenstufe(string s)
            : this(s == Bewerber.ToString() ? 0 : int.Parse(s))
        {
        }

        public int Wert => wert;

        public KlassenstufenTyp Typ => wert == 0 ? KlassenstufenTyp.Bewerber : KlassenstufenTyp.Normal;

        public override string ToString() => wert == 0 ? "Bewerber" : wert.ToString();

        public override bool Equals(object obj) => obj is Klassenstufe other && other.wert == wert;

        public override int GetHashCode() => wert;

        public int CompareTo(Klassenstufe other) => wert.CompareTo(other.wert);

        public int CompareTo(object obj) => CompareTo((Klassenstufe)obj);

        public static bool operator ==(Klassenstufe a, Klassenstufe b) => a.wert == b.wert;

        public static bool operator !=(Klassenstufe a, Klassenstufe b) => a.wert != b.wert;

        /// <summary>Die Klassenstufe, die um die Anzahl höher liegt.</summary>
        public static Klassenstufe operator +(Klassenstufe k, int anzahl) => new Klassenstufe(k.wert + anzahl);

        public static implicit operator int(Klassenstufe k) => k.wert;

        public static explicit operator Klassenstufe(int wert) => new Klassenstufe(wert);
    }
}
