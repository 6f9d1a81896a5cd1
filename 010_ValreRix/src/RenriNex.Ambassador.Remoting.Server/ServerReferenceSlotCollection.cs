/*
 * Keeps slots that all share one referer, so adding a reference registers that referer with it,
 * and clearing or removing deregisters it. Enumeration yields the referenced objects in insertion
 * order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace RenriNex.Remoting.Server
{
    public class ServerReferenceSlotCollection : IEnumerable<ServerReference>
    {
        private readonly object referer;
        private readonly List<ServerReferenceSlot> slots = new List<ServerReferenceSlot>();

        public ServerReferenceSlotCollection(object referer)
        {
            this.referer = referer;
        }

        public ServerReferenceSlotCollection(object referer, IEnumerable<ServerReference> references)
        {
            this.referer = referer;

            foreach (var reference in references)
                Add(reference);
        }

        /// <summary>
        /// Clears the slot collection
        /// </summary>
        public void Clear()
        {
            // Nulling each slot before dropping the list deregisters the referer from every held
            // reference.
            foreach (var slot in slots)
                slot.Value = null;

            slots.Clear();
        }

        /// <summary>
        /// Adds a reference to the slot collection, wrapped by a slot.
        /// </summary>
        public void Add(IDefinitionProvider value)
        {
            // Other providers are ignored; the same reference added twice gets two slots.
            if (value is ServerReference)
                slots.Add(new ServerReferenceSlot(referer) { Value = value });
        }

        /// <summary>
        /// Removes a reference from the slot collection, including the corresponding slot.
        /// </summary>
        public void Remove(IDefinitionProvider value)
        {
            // Matching on interface-typed operands is by reference, and only the first match is
            // removed, so a reference added twice stays registered.
            ServerReferenceSlot slot =
                slots
                .FirstOrDefault(s => s.Value == value);

            if (slot != null)
            {
                slot.Value = null;
                slots.Remove(slot);
            }
        }

        public IEnumerator<ServerReference> GetEnumerator()
        {
            return slots.Select(slot => slot.Reference).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
