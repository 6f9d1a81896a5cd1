/*
 * Base for value mappings. It keeps the persisted source-to-target pairs in Items and supplies
 * defaults for subclasses to override: an instance with no targets, no guessing, a null value and
 * an empty name.
 */
using System.Collections.Generic;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul;

public class ImportSourceTargetMapping
{
    private readonly ICollection<ImportSourceTargetMappingItem> items = new List<ImportSourceTargetMappingItem>();
    
    public ICollection<ImportSourceTargetMappingItem> Items => this.items;
    
    public virtual ImportSourceTargetMappingInstance CreateInstance(IEnumerable<string> sources, BasisItemContext context)
    {
        return new ImportSourceTargetMappingInstance(sources, new List<object>(), o => o.ToString(), o => o.ToString(), this);
    }

    public virtual void MapHeuristic(ImportSourceTargetMappingInstance instance, BasisItemContext context)
    {
    }

    public virtual object GetValue(string targetValueId, BasisItemContext context)
    {
        return null;
    }

    public virtual string GetName()
    {
        return string.Empty;
    }
}
