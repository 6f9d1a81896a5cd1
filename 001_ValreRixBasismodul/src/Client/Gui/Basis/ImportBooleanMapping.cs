/*
 * Offers true and false as targets for a yes/no import column and pre-assigns common spellings to
 * them.
 */
using RenriNex.Entities;
using static RenriNex.ValreRix.Basismodul.ImportSourceTargetMappingInstance;
using System.Collections.Generic;
using System.Linq;

namespace RenriNex.ValreRix.Basismodul;

public class ImportBooleanMapping : ImportDataMapping
{
    public override ImportSourceTargetMappingInstance CreateInstance(IEnumerable<string> sources, BasisItemContext context)
    {
        // The target ids are the texts True and False, which GetValue later parses back; the user
        // sees ja or nein.
        return new ImportSourceTargetMappingInstance(
            sources,
            new [] { true, false }.Cast<object>().ToList(),
            (b => b.ToString()),
            (b => ((bool)b)?"ja":"nein"), 
            this);
    }

    public override void MapHeuristic(ImportSourceTargetMappingInstance instance, BasisItemContext context)
    {
        var sources = instance.Sources;
        
        // Runs only while no source sits on true yet. It takes the first unmapped source whose
        // trimmed lower-case text is in the list, so " X " becomes x and matches.
        if (instance.GetSource(true.ToString()) == null && sources.FirstOrDefault(s => instance.GetTarget(s) == null && new [] { "ja", "j", "1", "t", "true", "w", "wahr", "x" }.Contains(s.Trim().ToLower())) is { } matchTrue)
        {
            instance.MapIfNoConflict(matchTrue, true.ToString());
        }
        
        if (instance.GetSource(false.ToString()) == null && sources.FirstOrDefault(s => instance.GetTarget(s) == null && new [] { "nein", "n", "0", "f", "false", "falsch" }.Contains(s.Trim().ToLower())) is { } matchFalse)
        {
            instance.MapIfNoConflict(matchFalse, false.ToString());
        }
    }

    public override object GetValue(string targetValueId, BasisItemContext context)
    {
        // bool.Parse accepts these ids because they were produced by bool.ToString.
        return bool.Parse(targetValueId);
    }

    public override string GetName()
    {
        return "Wahrheitswert";
    }
}
