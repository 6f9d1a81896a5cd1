using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Die Bewegungen einer Person (Schüler-, Lehrer-, Verwaltungsmitarbeiterbewegungen) als <see cref="PersonBewegung"/>en.
    /// </summary>
    public class PersonBewegungCollection<T> : ICollection<PersonBewegung>
        where T : PersonBewegung
    {
        private readonly ItemCollection<T> bewegungen;

        public PersonBewegungCollection(ItemCollection<T> bewegungen)
        {
            this.bewegungen = bewegungen;
        }

        public int Count => bewegungen.Count;

        public bool IsReadOnly => false;

        public void Add(PersonBewegung item) => bewegungen.Add((T)item);

        public bool Remove(PersonBewegung item) => item is T t && bewegungen.Remove(t);

        public void Clear() => bewegungen.Clear();

        public bool Contains(PersonBewegung item) => item is T t && bewegungen.Contains(t);

        public void CopyTo(PersonBewegung[] array, int arrayIndex)
        {
            foreach (var bewegung in bewegungen)
                array[arrayIndex++] = bewegung;
        }

        public IEnumerator<PersonBewegung> GetEnumerator() => bewegungen.Cast<PersonBewegung>().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
