/*
 * Compares by reference identity, since == on object operands ignores overloads; hashing goes
 * through GetHashCodeSafe.
 */
using System;
using System.Collections.Generic;

namespace RenriNex.Remoting.Server
{
    public class ReferenceEqualtityComparer : IEqualityComparer<object>
    {
        bool IEqualityComparer<object>.Equals(Object x, Object y)
        {
            return x == y;
        }

        public int GetHashCode(Object obj)
        {
            return obj.GetHashCodeSafe();
        }
    }
}
