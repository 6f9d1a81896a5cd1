/*
 * Keeps a count, per type name, of objects reported as disposed and not yet finalized. It
 * subscribes to both mediator events in its constructor. Added raises a name's count by one.
 * Removed lowers it by one and drops the name when it reaches zero. Every access takes one lock,
 * because Removed can arrive from the finalizer thread.
 */
using System.Collections.Generic;
using System.Linq;

namespace System
{
    public class DisposedObjectCollectionProvider
    {
        private readonly object syncRoot = new object();
        private readonly Dictionary<string, int> list = new Dictionary<string, int>();

        public DisposedObjectCollectionProvider()
        {
            DisposedObjectCollectionMediator.Added += (sender, e) =>
            {
                lock (syncRoot)
                {
                    string item = e.Value;
                    if (!list.ContainsKey(item))
                    {
                        list.Add(item, 0);
                    }

                    list[item]++;
                }
            };

            DisposedObjectCollectionMediator.Removed += (sender, e) =>
            {
                lock (syncRoot)
                {
                    string item = e.Value;
                    // A Removed for a name with no entry is ignored, so counts never go below
                    // zero.
                    if (list.ContainsKey(item))
                    {
                        list[item]--;
                        if (list[item] == 0)
                        {
                            list.Remove(item);
                        }
                    }
                }
            };
        }

        public IEnumerable<string> DisposedObjects
        {
            get
            {
                lock (syncRoot)
                {
                    // Copied into an array inside the lock. Two pending objects of type Foo give
                    // "Foo: 2".
                    return list.Select(pair => $"{pair.Key}: {pair.Value}").ToArray();
                }
            }
        }
    }
}
