using RenriNex.ValreRix.Basismodul;

namespace ValreRix.Tests.Server007
{
    internal static class Server007Daten
    {
        /// <summary>A pupil (with a movement in the running school year 2024) in the context, not yet saved.</summary>
        public static SchülerBewegung NeuerSchüler(BasisItemContext context, string name, string vorname)
        {
            // Pupil and movement exist only in the context; the caller must Save.
            var bewegung = context.Create<SchülerBewegung>();
            bewegung.Schüler = context.Create<Schüler>();
            bewegung.Schüler.Name = name;
            bewegung.Schüler.Vorname = vorname;
            // The year comes from the school, so callers never hard-code it.
            bewegung.Schuljahr = context.Schule.LaufendesSchuljahr;
            return bewegung;
        }
    }
}
