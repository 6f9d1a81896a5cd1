/*
 * Holds the working state while one value mapping is edited for one import. That state is the set
 * of source values, the possible targets, and the one-to-one pairing, kept in two dictionaries
 * keyed by source and by target id. The constructor restores the pairs saved in the mapping's
 * Items, and Map and UnMap change the dictionaries and Items together. The mapping's heuristics
 * call back through GetSource, GetTarget and MapIfNoConflict.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul;

public class ImportSourceTargetMappingInstance
{
    private readonly HashSet<string> sources;
    private readonly Dictionary<string, Target> targets;
    private readonly ImportSourceTargetMapping mapping;

    private readonly Dictionary<string, MappingItem> sourceMappings = new Dictionary<string, MappingItem>();
    private readonly Dictionary<string, MappingItem> targetMappings = new Dictionary<string, MappingItem>();
    
    public ImportSourceTargetMappingInstance(IEnumerable<string> sources, IEnumerable<object> targetObjects, Func<object, string> funcId, Func<object, string> funcDisplayString, ImportSourceTargetMapping mapping)
    {
        // Duplicate source values collapse into one. Targets are keyed by funcId, so two target
        // objects with the same id make ToDictionary throw.
        this.sources = new HashSet<string>(sources);
        this.targets = targetObjects.Select(targetObject => new Target(targetObject, funcId(targetObject), funcDisplayString(targetObject))).ToDictionary(t => t.Id, t => t);
        // Restores only saved pairs whose source occurs in this import and whose target still
        // exists. A later pair with the same source or target id replaces the earlier entry in
        // that dictionary.
        foreach (var m in (from m in mapping.Items where this.sources.Contains(m.Source) && targets.ContainsKey(m.Target) select new MappingItem(m.Source, targets.Values.First(t => t.Id == m.Target), m)))
        {
            if (this.sourceMappings.ContainsKey(m.Source))
            {
                this.sourceMappings.Remove(m.Source);
            }
            this.sourceMappings.Add(m.Source, m);
            if (this.targetMappings.ContainsKey(m.Target.Id))
            {
                this.targetMappings.Remove(m.Target.Id);
            }
            this.targetMappings.Add(m.Target.Id, m);
        }

        this.mapping = mapping;
    }

    public string Name => this.mapping.GetName();
    
    public IEnumerable<string> Sources => this.sources;

    /// <summary>
    /// These lists are copied on each read, so they stay fixed while mappings are edited;
    /// MappingItems, by contrast, is a live view.
    /// </summary>
    public IEnumerable<string> MappedSources => this.sources.Where(s => this.sourceMappings.ContainsKey(s)).ToList();

    public IEnumerable<string> UnMappedSources => this.sources.Where(s => !this.sourceMappings.ContainsKey(s)).ToList();
    
    public IEnumerable<Target> MappedTargets => this.targets.Values.Where(t => this.targetMappings.ContainsKey(t.Id)).ToList();

    public IEnumerable<Target> UnMappedTargets => this.targets.Values.Where(t => !this.targetMappings.ContainsKey(t.Id)).ToList();

    public IEnumerable<MappingItem> MappingItems => this.sourceMappings.Values;

    public string GetSource(string targetId)
    {
        return this.targetMappings.ContainsKey(targetId) ? this.targetMappings[targetId].Source : null;
    }

    public Target GetTarget(string source)
    {
        return this.sourceMappings.ContainsKey(source) ? this.sourceMappings[source].Target : null;
    }
    
    /// <summary>
    /// Throws when the source or target is unknown or when either side is already paired;
    /// MapIfNoConflict is the non-throwing way to try.
    /// </summary>
    public MappingItem Map(string source, Target target)
    {
        if (!this.sources.Contains(source))
        {
            throw new Exception("Zu mappende Quelle ist nicht in Quellenliste vorhanden");
        }

        if (!this.targets.ContainsKey(target.Id))
        {
            throw new Exception("Zu mappendes Ziel ist nicht in Zielliste vorhanden");
        }

        if (GetTarget(source) != null)
        {
            throw new Exception("Mapping von bereits zugeordneter Quelle");
        }
        
        if (GetSource(target.Id) != null)
        {
            throw new Exception("Mapping von bereits zugeordnetem Ziel");
        }

        var mappingItem = new MappingItem(source, target, this.MapOrReplace(source, target.Id));

        this.sourceMappings.Add(source, mappingItem);
        this.targetMappings.Add(target.Id, mappingItem);
        
        return mappingItem;
    }

    /// <summary>
    /// Does nothing, rather than throwing, when a check fails, which lets heuristics try several
    /// guesses in turn.
    /// </summary>
    public void MapIfNoConflict(string source, string targetId)
    {
        if (this.targets.ContainsKey(targetId) && this.sources.Contains(source) && GetTarget(source) == null && GetSource(targetId) == null)
        {
            Map(source, this.targets[targetId]);
        }
    }

    public void UnMap(MappingItem mappingItem)
    {
        // Removes the saved pair too, so the next instance built from this mapping will not
        // restore it.
        this.mapping.Items.Remove(mappingItem.Item);
        this.sourceMappings.Remove(mappingItem.Source);
        this.targetMappings.Remove(mappingItem.Target.Id);
    }

    public void MapHeuristic(BasisItemContext context)
    {
        this.mapping.MapHeuristic(this, context);
    }

    private ImportSourceTargetMappingItem MapOrReplace(string source, string targetId)
    {
        // Items may hold pairs for sources absent from this import. With a saved B→x, mapping C to
        // x removes B→x before adding C→x. Only the first item sharing the source or target is
        // removed.
        if (mapping.Items.FirstOrDefault(item => item.Source == source || item.Target == targetId) is { } existingItem)
        {
            this.mapping.Items.Remove(existingItem);
        }
        var i = new ImportSourceTargetMappingItem()
        {
            Source = source,
            Target = targetId
        };
        this.mapping.Items.Add(i);
        return i;
    }

    public object GetValue(string id, BasisItemContext context)
    {
        return this.mapping.GetValue(id, context);
    }
    
    [System.Diagnostics.DebuggerDisplay("{Source} <--> {Target.Id}")]
    public class MappingItem
    {
        public MappingItem(string source, Target target, ImportSourceTargetMappingItem item)
        {
            this.Source = source;
            this.Target = target;
            this.Item = item;
        }

        public ImportSourceTargetMappingItem Item { get; }

        [Remote(Fetch = true)]
        public string Source { get; }

        [Remote(Fetch = true)]
        public Target Target { get; }
    }

    public class Target
    {
        /// <summary>
        /// Keeps the target object together with the id used for lookups and saving and the text
        /// shown to the user.
        /// </summary>
        public Target(object obj, string id, string displayString)
        {
            this.Object = obj;
            this.Id = id;
            this.DisplayString = displayString;
        }

        public object Object { get; }

        public string Id { get; }

        [Remote(Fetch = true)]
        public string DisplayString { get; }
    }
}
