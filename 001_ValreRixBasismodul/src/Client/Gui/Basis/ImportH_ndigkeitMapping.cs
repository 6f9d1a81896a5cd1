/*
 * Offers the three Händigkeit values as import targets, using the enum name as both id and display
 * text, and parses a chosen id back with Enum.Parse. It adds no guessing rules of its own.
 */
using RenriNex.Entities;
using System.Collections.Generic;
using System.Linq;
using static RenriNex.ValreRix.Basismodul.ImportSourceTargetMappingInstance;

namespace RenriNex.ValreRix.Basismodul;

public class ImportHändigkeitMapping : ImportDataMapping
{
    public override ImportSourceTargetMappingInstance CreateInstance(IEnumerable<string> sources, BasisItemContext context)
    {
        return new ImportSourceTargetMappingInstance(
            sources,
            new [] { Händigkeit.Links, Händigkeit.Rechts, Händigkeit.Beid }.Cast<object>().ToList(),
            (b => b.ToString()),
            (b => b.ToString()), 
            this);
    }
    
    public override object GetValue(string targetValueId, BasisItemContext context)
    {
        return System.Enum.Parse(typeof(Händigkeit), targetValueId);
    }

    public override string GetName()
    {
        return "Händigkeit";
    }
}
