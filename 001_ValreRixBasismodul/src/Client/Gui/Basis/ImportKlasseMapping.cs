/*
 * Maps import values to the classes returned by QueryKlassenDesSchuljahres, matched by their
 * Bezeichnung, which serves as both target id and display text.
 */
using RenriNex.Entities;
using System.Collections.Generic;
using System.Linq;
using static RenriNex.ValreRix.Basismodul.ImportSourceTargetMappingInstance;

namespace RenriNex.ValreRix.Basismodul;

public class ImportKlasseMapping : ImportDataMapping
{
    public override ImportSourceTargetMappingInstance CreateInstance(IEnumerable<string> sources, BasisItemContext context)
    {
        // ToList runs the query inside the using block, before the transaction is disposed.
        // Duplicate Bezeichnung values would make the instance's id dictionary throw.
        using var transaction = context.BeginTransaction();
        return new ImportSourceTargetMappingInstance(
            sources,
            BasisItemContextTransaction.QueryKlassenDesSchuljahres(transaction).ToList(),
            (klasse => ((Klasse)klasse).Bezeichnung),
            (klasse => ((Klasse)klasse).Bezeichnung), 
            this);
    }

    /// <summary>
    /// Filled on the first GetValue call and reused afterwards, so later calls see the classes as
    /// they were then, even when given another context.
    /// </summary>
    private IEnumerable<Klasse> klassen;
    public override object GetValue(string targetValueId, BasisItemContext context)
    {
        if (klassen == null)
        {
            using var transaction = context.BeginTransaction();
            klassen = BasisItemContextTransaction.QueryKlassenDesSchuljahres(transaction).ToList();
        }
        return klassen.FirstOrDefault(k => k.Bezeichnung == targetValueId);
    }
    
    public override string GetName()
    {
        return "Klasse";
    }

    public override void MapHeuristic(ImportSourceTargetMappingInstance instance, BasisItemContext context)
    {
        using var transaction = context.BeginTransaction();
        var klassen = BasisItemContextTransaction.QueryKlassenDesSchuljahres(transaction).ToList();
        foreach (var source in instance.Sources)
        {
            if (source == null || instance.GetTarget(source) != null)
            {
                continue;
            }

            // Compares the trimmed source with Bezeichnung, ignoring case under the current
            // culture, and skips classes already taken, so " 5a " maps to 5A.
            if (klassen.FirstOrDefault(k => instance.GetSource(k.Bezeichnung) == null && string.Equals(k.Bezeichnung, source.Trim(), System.StringComparison.CurrentCultureIgnoreCase)) is { } matchKlasse)
            {
                instance.MapIfNoConflict(source, matchKlasse.Bezeichnung);
            }
        }
    }
}
