/*
 * Holds a version number and the list of saved import mappings.
 */
using System.Collections.Generic;

namespace RenriNex.ValreRix.Basismodul;

public class ImportSettings
{
    public int Version { get; set; }
    public ICollection<ImportMapping> ImportMappings { get; set; } = new List<ImportMapping>();
}
