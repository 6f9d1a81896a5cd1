/*
 * Lets the user pair the source names of an import with its target fields, as held by an
 * ImportSourceTargetMappingInstance. The constructor copies the instance's unmapped sources,
 * unmapped targets and existing mapping items into three sorted collections. The Map, UnMap and
 * UnMapAll commands then move entries between these collections and call instance.Map or
 * instance.UnMap, so the view model and the instance stay in step. An optional dictionary supplies
 * a sample value for each source name. Selection and count changes are announced with explicit
 * RaisePropertyChanged calls, because the selection properties are plain auto-properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
    public class ImportSourceTargetMappingViewModel : ViewViewModel
    {
        /// <summary>
        /// May be null; a null dictionary or a missing key gives a null sample rather than an
        /// error.
        /// </summary>
        private readonly Dictionary<string, string> sourceItemSamples;
        private readonly ImportSourceTargetMappingInstance instance;
        
        public ImportSourceTargetMappingViewModel(ViewModel owner, ImportSourceTargetMappingInstance instance, Dictionary<string, string> sourceItemSamples = null)
            : base(owner)
        {
            this.instance = instance;
            this.sourceItemSamples = sourceItemSamples;
            // Each collection is sorted as soon as it is built: mapping items and sources by
            // source name, targets by DisplayString. Every later addition sorts again, so that
            // order holds.
            MappingItems = new SortableObservableCollection<MappingItemViewModel>(instance.MappingItems.Select(item => CreateMappingItem(item)));
            MappingItems.Sort(item => item.Source, ListSortDirection.Ascending);
            Sources = new SortableObservableCollection<SourceViewModel>(instance.UnMappedSources.Select(name => CreateSourceItem(name)));
            Sources.Sort(item => item.Source, ListSortDirection.Ascending);
            Targets = new SortableObservableCollection<ImportSourceTargetMappingInstance.Target>(instance.UnMappedTargets);
            Targets.Sort(item => item.DisplayString, ListSortDirection.Ascending);
            
            CommandMap = new RelayCommand(p =>
            {
                // The command does nothing unless both a source and a target are selected.
                if(SelectedSource!=null && SelectedTarget!=null)
                {
                    // instance.Map returns the new mapping item, which is wrapped here and given
                    // its sample value.
                    MappingItems.Add(CreateMappingItem(instance.Map(SelectedSource.Source, SelectedTarget)));
                    MappingItems.Sort(item => item.Source, ListSortDirection.Ascending);
                    // Removing the pair from the unmapped lists keeps the same source or target
                    // from being offered for a second mapping.
                    Sources.Remove(SelectedSource);
                    SelectedSource = null;
                    Targets.Remove(SelectedTarget);
                    SelectedTarget = null;
                    
                    // The selections are auto-properties and MappingItemsCount is computed from
                    // the collection, so none of them raise a change by themselves.
                    RaisePropertyChanged(new PropertyChangedEventArgs(nameof(SelectedSource)));
                    RaisePropertyChanged(new PropertyChangedEventArgs(nameof(SelectedTarget)));
                    RaisePropertyChanged(new PropertyChangedEventArgs(nameof(MappingItemsCount)));
                }
            });
            CommandUnMap = new RelayCommand(p =>
            {
                if(SelectedMappingItem!=null)
                {
                    // SelectedMappingItem is still read here and in the UnMap call, so it is
                    // cleared only after its source and target are back in the unmapped lists.
                    Sources.Add(CreateSourceItem(SelectedMappingItem.Source));
                    Sources.Sort(item => item.Source, ListSortDirection.Ascending);
                    Targets.Add(SelectedMappingItem.Model.Target);
                    Targets.Sort(item => item.DisplayString, ListSortDirection.Ascending);

                    instance.UnMap(SelectedMappingItem.Model);
                    MappingItems.Remove(SelectedMappingItem);
                    SelectedMappingItem = null;
                    RaisePropertyChanged(new PropertyChangedEventArgs(nameof(SelectedMappingItem)));
                    RaisePropertyChanged(new PropertyChangedEventArgs(nameof(MappingItemsCount)));
                }
            });
            
            CommandUnMapAll = new RelayCommand(p =>
            {
                // Only a Yes answer removes the mappings; No leaves everything unchanged.
                if (Resolve<IDialogService>().ShowMessageBox("Alle Zuordnungen entfernen?", "Frage", System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes)
                {
                    // ToArray takes a snapshot, because MappingItems is changed inside the loop
                    // and enumerating the live collection while removing from it would throw.
                    foreach (var item in MappingItems.ToArray())
                    {
                        Sources.Add(CreateSourceItem(item.Source));
                        Targets.Add(item.Model.Target);
                        instance.UnMap(item.Model);
                        MappingItems.Remove(item);
                    }

                    // Sorting once after the loop keeps the order without sorting again for every
                    // returned item.
                    Sources.Sort(item => item.Source, ListSortDirection.Ascending);
                    Targets.Sort(item => item.DisplayString, ListSortDirection.Ascending);
                    
                    SelectedMappingItem = null;
                    RaisePropertyChanged(new PropertyChangedEventArgs(nameof(SelectedMappingItem)));
                    RaisePropertyChanged(new PropertyChangedEventArgs(nameof(MappingItemsCount)));
                }
            });
        }

        [Remote(Fetch=true)]
        public string Name
        {
            get { return instance.Name; }
        }

        [Remote(Fetch = true)]
        public SortableObservableCollection<SourceViewModel> Sources { get; }

        [Remote(Fetch=true)]
        public SortableObservableCollection<ImportSourceTargetMappingInstance.Target> Targets { get; }

        [Remote(Fetch = true)]
        public SortableObservableCollection<MappingItemViewModel> MappingItems { get; }

        /// <summary>
        /// Computed on every read, so callers must raise its change explicitly after MappingItems
        /// changes.
        /// </summary>
        [Remote(Fetch=true)]
        public int MappingItemsCount { get { return MappingItems.Count; } }

        [Remote(Fetch=true)]
        public SourceViewModel SelectedSource { get; set; }
        
        [Remote(Fetch=true)]
        public ImportSourceTargetMappingInstance.Target SelectedTarget { get; set; }

        [Remote(Fetch=true)]
        public MappingItemViewModel SelectedMappingItem { get; set; }
        
        [Remote(Fetch = true)]
        public ICommand CommandMap { get; }
        
        [Remote(Fetch = true)]
        public ICommand CommandUnMap { get; }
        
        [Remote(Fetch = true)]
        public ICommand CommandUnMapAll { get; }
        
        /// <summary>
        /// Sample lookup example: with samples {"Name": "abc"}, source "Name" gets "abc", while a
        /// source "Ort" that is not a key gets null.
        /// </summary>
        private SourceViewModel CreateSourceItem(string source)
        {
            return new SourceViewModel()
            {
                Source = source,
                SourceSample = sourceItemSamples == null? null : sourceItemSamples.ContainsKey(source)? sourceItemSamples[source] : null
            };
        }
        
        /// <summary>
        /// Uses the same lookup as CreateSourceItem, keyed by the mapping item's source name.
        /// </summary>
        private MappingItemViewModel CreateMappingItem(ImportSourceTargetMappingInstance.MappingItem item)
        {
            return new MappingItemViewModel(item) { SourceSample = sourceItemSamples == null ? null : sourceItemSamples.ContainsKey(item.Source) ? sourceItemSamples[item.Source] : null };
        }

        public class SourceViewModel
        {
            [Remote(Fetch=true)]
            public string Source { get; set; }
            
            [Remote(Fetch=true)]
            public string SourceSample { get; set; }
        }
        
        /// <summary>
        /// Source and TargetDisplayString read through to the wrapped model on each access; only
        /// SourceSample is stored in the wrapper.
        /// </summary>
        public class MappingItemViewModel
        {
            private readonly ImportSourceTargetMappingInstance.MappingItem model;

            public MappingItemViewModel(ImportSourceTargetMappingInstance.MappingItem model)
            {
                this.model = model;
            }
            
            public ImportSourceTargetMappingInstance.MappingItem Model { get { return model; } }

            [Remote(Fetch=true)]
            public string Source { get { return Model.Source; } }
            
            [Remote(Fetch=true)]
            public string SourceSample { get; set; }
            
            [Remote(Fetch=true)]
            public string TargetDisplayString { get { return Model.Target.DisplayString; } }
        }
    }
}
