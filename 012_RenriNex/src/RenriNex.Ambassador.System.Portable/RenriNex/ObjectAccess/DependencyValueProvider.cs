/*
 * Provider whose value is the object itself and whose ValueChanged fires when any of several
 * watched paths on that object changes. Writes are ignored and the maximum length is -1. Dispose
 * removes every path watcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenriNex.ObjectAccess
{
	/**
 * IValueProvider zu einem Objekt und einer Liste an Pfaden, die die benötigten Eigenschaften des Objekts bezeichnen
 */
    public class DependencyValueProvider : IValueProvider, IDisposable
    {
        private readonly object obj;
        private readonly IEnumerable<string> paths;
        private readonly IEnumerable<IDisposable> valueChangedInstances;

        public DependencyValueProvider(object obj, IEnumerable<string> paths)
        {
            this.obj = obj;
            this.paths = paths;

            // ToArray subscribes all watchers now. A lazy Select would subscribe again each time
            // the list is enumerated, including in Dispose.
            this.valueChangedInstances = paths.Select(p => obj.AddPathChangedEventHandler(p, (sender, e) =>
            {
                this.ValueChanged.InvokeSafe(this);
            })).ToArray();
        }

        public void Dispose()
        {
            foreach (var item in this.valueChangedInstances)
            {
                item.Dispose();
            }
        }

        public event EventHandler ValueChanged;

        public object Value { get { return this.obj; } set { } }

        public int MaxLength
        {
            get { return -1; }
            set { }
        }
    }
}
