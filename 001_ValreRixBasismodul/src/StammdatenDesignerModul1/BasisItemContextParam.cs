/*
 * Immutable pair of the Stammdaten and an optional mandant id, both fixed at construction and
 * exposed read-only.
 */
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    public class BasisItemContextParam
    {
        private readonly Stammdaten stammdaten;
        /// <summary>
        /// Nullable, so a parameter set can be built without a mandant.
        /// </summary>
        private readonly int? mandantId;

        public BasisItemContextParam(Stammdaten stammdaten, int? mandantId)
        {
            this.stammdaten = stammdaten;
            this.mandantId = mandantId;
        }

        public Stammdaten Stammdaten
        {
            get { return stammdaten; }
        }

        public int? MandantId
        {
            get { return mandantId; }
        }

    }
}
