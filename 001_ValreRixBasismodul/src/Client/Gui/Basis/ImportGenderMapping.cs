/*
 * Offers the two Gender values m and w as import targets and guesses them from the first letter of
 * the source text.
 */
using RenriNex.Entities;
using System.Collections.Generic;
using System.Linq;
using RenriNex.Interop.Gender;
using static RenriNex.ValreRix.Basismodul.ImportSourceTargetMappingInstance;

namespace RenriNex.ValreRix.Basismodul;

public class ImportGenderMapping : ImportDataMapping
{
    public override ImportSourceTargetMappingInstance CreateInstance(IEnumerable<string> sources, BasisItemContext context)
    {
        return new ImportSourceTargetMappingInstance(
            sources,
            new [] { Gender.m, Gender.w }.Cast<object>().ToList(),
            (b => b.ToString()),
            (b => b.ToString()), 
            this);
    }

    public override void MapHeuristic(ImportSourceTargetMappingInstance instance, BasisItemContext context)
    {
        var sources = instance.Sources;

        // The first unmapped source that starts with m after trimming and lowering goes to m, e.g.
        // " Männlich". A second such source stays unmapped, because the target is then taken.
        if (instance.GetSource(Gender.m.ToString()) == null && sources.FirstOrDefault(s => instance.GetTarget(s) == null && s.Trim().ToLower().StartsWith("m")) is { } matchM)
        {
            instance.MapIfNoConflict(matchM, Gender.m.ToString());
        }
        
        if (instance.GetSource(Gender.w.ToString()) == null && sources.FirstOrDefault(s => instance.GetTarget(s) == null && s.Trim().ToLower().StartsWith("w")) is { } matchF)
        {
            instance.MapIfNoConflict(matchF, Gender.w.ToString());
        }
    }

    public override object GetValue(string targetValueId, BasisItemContext context)
    {
        // The id is the enum name, so Enum.Parse turns it back into the Gender value.
        return System.Enum.Parse(typeof(Gender), targetValueId);
    }

    public override string GetName()
    {
        return "Geschlecht";
    }
}
