/*
 * Groups one saved import setup: its source column names, the column mapping and the value
 * mappings, under a Guid that is fresh for each new object.
 */
using System.Collections.Generic;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul;

public class ImportMapping
{
    public System.Guid Guid { get; set; } = System.Guid.NewGuid();
    
    public ICollection<string> SourceColumns { get; set; } = new List<string>();

    public ImportColumnMapping ColumnMapping { get; set; } = new();

    public ICollection<ImportDataMapping> DataMappings { get; } = new List<ImportDataMapping>();
}
