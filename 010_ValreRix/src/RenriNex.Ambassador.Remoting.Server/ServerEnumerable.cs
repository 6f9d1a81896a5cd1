/*
 * Wraps an IEnumerable for remote access. Items go out with the definition only when the hint
 * holds a "[]" key; otherwise a client request or a collection change sets a flag, and the next
 * batch end pushes the whole item set to the proxy. Each transmission rebuilds the item slots, so
 * the enumerable stays registered as referer of the items last sent.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;

namespace RenriNex.Remoting.Server
{
    [ServerInterface(typeof(IEnumerable))]
    public class ServerEnumerable : ServerReference, IBatchable
    {
        private readonly IEnumerable enumerable;
        private readonly FetchingHint hint;
        private readonly ServerReferenceSlotCollection items;

        /// <summary>
        /// Set by RequestItems or collection changes, cleared by BeginBatch and read by EndBatch.
        /// </summary>
        private Boolean shouldTransmitItems;

        public ServerEnumerable(ServerRepository repository, IEnumerable enumerable, FetchingHint hintReferencing)
            : base(repository, enumerable)
        {
            this.enumerable = enumerable;

            if (hintReferencing != null)
                this.hint = hintReferencing;
            else
                this.hint = new FetchingHint();

            this.items = new ServerReferenceSlotCollection(this);

            // we listen for collection change events, but we do not transmit them.
            // if the enumerable is observed, we just have to transmit the whole set.
            // if the enumerable is not observed, the proxy object cannot respond to
            // collection change events anyway.
            // the changes are transmitted when the corresponding aspect is updated (batched)
            if (enumerable is INotifyCollectionChanged)
            {
                (enumerable as INotifyCollectionChanged).CollectionChanged += (sender, e) =>
                {
                    this.shouldTransmitItems = true;
                };
            }
        }

        public override ReferenceDefinition GetDefinition()
        {
            return new EnumerableDefinition
            {
                Guid = this.Guid,
                IsList = this.enumerable is IList,
                IsFetched = hint.ShouldEnumerateItems,
                Items =
                    hint.ShouldEnumerateItems ?
                    this.CreateItemsDefinition() :
                    new object[0]
            };
        }

        [RemoteMethod]
        public void RequestItems()
        {
            this.shouldTransmitItems = true;
        }

        [RemoteMethod]
        public void SetItems(ReferenceDefinition[] definitions)
        {
            // Only IList enumerables are updated; for others the call does nothing.
            IList list = this.enumerable as IList;

            if (list != null)
            {
                // The list is replaced wholesale, and each Guid must resolve to a ServerItem; if
                // the list raises CollectionChanged, these edits set shouldTransmitItems as well.
                list.Clear();

                foreach (var value in definitions.Select(def => ((ServerItem)Repository[def.Guid]).Object))
                    list.Add(value);
            }
        }

        private object[] CreateItemsDefinition()
        {
            // Clearing first deregisters this enumerable from previously sent items before the new
            // ones are slotted.
            this.items.Clear();

            // ToArray forces the Select, so every item is slotted exactly once per call.
            return
              this.enumerable.
                Cast<object>().
                Select(value =>
                {
                    // we pass the hint down
                    IDefinitionProvider provider = Repository.GetDefinitionProvider(value, typeof(Object), hint.GetItemHint());

                    this.items.Add(provider);

                    return provider.GetDefinition();
                }).
                ToArray();
        }

        void IBatchable.BeginBatch()
        {
            // A flag set before the batch starts is discarded, so only requests or changes made
            // during the batch count.
            shouldTransmitItems = false;
        }

        void IBatchable.EndBatch()
        {
            if (shouldTransmitItems)
                ((dynamic)Proxy).SetItems(this.CreateItemsDefinition());
        }
    }
}
