using System.Collections.Generic;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Eine Erzieherischen Gemeinschaft ist die Beziehung zwischen Schüler und erziehungberechtigten Personen.
    /// </summary>
    public class ErzbGemeinschaft : BasisItem, IStandardConstructable
    {
        /// <summary>
        /// Starts as an empty list, so Schülers is not null on a new instance. Only this class or a
        /// subclass can replace the collection.
        /// </summary>
        ICollection<Schüler> schülers = new List<Schüler>();
        public ErzbGemeinschaft()
        {
        }

        /// <summary>
        /// Kinder
        /// </summary>
        public virtual ICollection<Schüler> Schülers
        {
            get { return schülers; }
            protected set { schülers = value;}
        }
    }

}
