/*
 * Heute returns the current local date and time, read again on each access and never null.
 */
using System;

namespace RenriNex.ValreRix.Basismodul
{
    public class SystemObject
    {
        public DateTime? Heute
        {
            get
            {
                return (DateTime?) DateTime.Now;
            }
        }
    }

}
