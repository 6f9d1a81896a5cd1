/*
 * Maps import values to the entries of the Stammdaten table named by StammdatenTableName, using
 * each entry's Id as target id and its Bezeichnung as display text. The heuristic first matches
 * sources exactly against Kürzel or Bezeichnung. For the tables Staat and Konfession it then
 * matches fixed spelling lists, each tied to a fixed entry id. GetValue looks the entry up again
 * by id.
 */
using System.Collections.Generic;
using System.Linq;
using RenriNex.Entities;
using static RenriNex.ValreRix.Basismodul.ImportSourceTargetMappingInstance;

namespace RenriNex.ValreRix.Basismodul;

[System.Diagnostics.DebuggerDisplay("{StammdatenTableName}")]
public class ImportStammdatenEintragMapping : ImportDataMapping
{
    public string StammdatenTableName { get; set; }

    public override ImportSourceTargetMappingInstance CreateInstance(IEnumerable<string> sources, BasisItemContext context)
    {
        // Each method reads the entries from the context again; nothing is cached between calls.
        var stammdaten = context.Stammdaten[StammdatenTableName].Einträge.ToArray();
        
        return new ImportSourceTargetMappingInstance(
            sources,
            stammdaten,
            (eintrag => ((StammdatenEintrag)eintrag).Id),
            (eintrag => ((StammdatenEintrag)eintrag).Bezeichnung),
            this);
    }

    public override void MapHeuristic(ImportSourceTargetMappingInstance instance, BasisItemContext context)
    {
        var stammdaten = context.Stammdaten[StammdatenTableName].Einträge.ToArray();
        foreach (var source in instance.Sources)
        {
            // An exact, case-sensitive match of the untrimmed source against Kürzel or Bezeichnung
            // of an entry not yet taken; the first matching entry wins.
            if (instance.GetTarget(source) == null && stammdaten.FirstOrDefault(e => instance.GetSource(e.Id) == null && (e.Kürzel == source || e.Bezeichnung == source)) is { } match)
            {
                instance.MapIfNoConflict(source, match.Id);
            }
        }

        // A fixed id is filled only when no source holds it yet and the id exists among the
        // targets, since MapIfNoConflict ignores unknown ids. Matching trims and lowers the
        // source, so " DE " counts as de.
        if (StammdatenTableName == "Staat")
        {
            if (instance.GetSource("000") == null &&
                instance.Sources.FirstOrDefault(s => instance.GetTarget(s) == null && new [] { "d", "de", "dt", "dt.", "deutsch" }.Contains(s.Trim().ToLower())) is { } matchStaatDeutschland)
            {
                instance.MapIfNoConflict(matchStaatDeutschland, "000");
            }
            if (instance.GetSource("137") == null &&
                instance.Sources.FirstOrDefault(s => instance.GetTarget(s) == null && new [] { "i", "it", "ital", "ital.", "italienisch" }.Contains(s.Trim().ToLower())) is { } matchStaatItalien)
            {
                instance.MapIfNoConflict(matchStaatItalien, "137");
            }
            if (instance.GetSource("163") == null &&
                instance.Sources.FirstOrDefault(s => instance.GetTarget(s) == null && new [] { "tü", "türk", "türk.", "türkisch" }.Contains(s.Trim().ToLower())) is { } matchStaatTürkei)
            {
                instance.MapIfNoConflict(matchStaatTürkei, "163");
            }
            if (instance.GetSource("475") == null &&
                instance.Sources.FirstOrDefault(s => instance.GetTarget(s) == null && new [] { "sy", "syr", "syr.", "syrisch" }.Contains(s.Trim().ToLower())) is { } matchStaatSyrien)
            {
                instance.MapIfNoConflict(matchStaatSyrien, "475");
            }
        }

        if (StammdatenTableName == "Konfession")
        {
            // Besides the exact list, any source whose lower-case text contains kath is taken,
            // e.g. Röm.-Kath.; this substring check does not trim.
            if (instance.GetSource("1") == null &&
                instance.Sources.FirstOrDefault(s => instance.GetTarget(s) == null && (new[] { "rk.", "r.k." }.Contains(s.Trim().ToLower()) || s.ToLower().Contains("kath"))) is { } matchKonfessionKatholisch)
            {
                instance.MapIfNoConflict(matchKonfessionKatholisch, "1");
            }

            if (instance.GetSource("2") == null &&
                instance.Sources.FirstOrDefault(s => instance.GetTarget(s) == null && (new[] { "ev." }.Contains(s.Trim().ToLower()) || s.ToLower().Contains("evan"))) is { } matchKonfessionEvangelisch)
            {
                instance.MapIfNoConflict(matchKonfessionEvangelisch, "2");
            }
        }
    }

    public override object GetValue(string targetValueId, BasisItemContext context)
    {
        var stammdaten = context.Stammdaten[StammdatenTableName].Einträge.ToArray();

        // Returns null when no entry has that id.
        return stammdaten.FirstOrDefault(e => e.Id == targetValueId);
    }
    
    public override string GetName()
    {
        return StammdatenTableName;
    }
}
