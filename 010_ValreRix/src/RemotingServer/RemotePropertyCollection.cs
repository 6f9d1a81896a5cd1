/*
 * Collects property names, duplicates kept, for IRemoteHint implementers; RemoteHelper reads them
 * through GetPropertyNames and merges them into a set.
 */
using System.Collections.Generic;

namespace RenriNex.Remoting.Server
{
    public class RemotePropertyCollection
    {
        private readonly List<string> propertyNames = new List<string>();

        public void Add(string propertyName)
        {
            propertyNames.Add(propertyName);
        }

        public void AddRange(IEnumerable<string> propertyNames)
        {
            this.propertyNames.AddRange(propertyNames);
        }

        internal IEnumerable<string> GetPropertyNames()
        {
            return this.propertyNames;
        }
    }
}
