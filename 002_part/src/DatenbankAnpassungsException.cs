/*
 * Exception type that carries only a message string.
 */
using System;

namespace RenriNex.ValreRix.Basismodul
{
    public class DatenbankAnpassungsException : Exception
    {
        public DatenbankAnpassungsException(string msg) : base(msg)
        {
        }
    }
}
