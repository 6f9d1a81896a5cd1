/*
 * Bundles a recipient object and its item context into an IFormularScope, together with a
 * SystemObject. Each value is set once in the constructor and exposed through a read-only
 * property.
 */
namespace RenriNex.ValreRix.Basismodul
{
    public class EmpfängerFormularScope : IFormularScope
    {
        private readonly object empfänger;
        private readonly BasisItemContext context;
        private readonly SystemObject system;

        public EmpfängerFormularScope(object empfänger, BasisItemContext context)
        {
            this.empfänger = empfänger;
            this.context = context;
            // Each scope creates its own SystemObject instead of sharing one.
            system = new SystemObject();
        }

        public SystemObject System
        {
            get { return system; }
        }
        public BasisItemContext Context
        {
            get { return context; }
        }
        public object Empfänger
        {
            get { return empfänger; }
        }
    }

}
