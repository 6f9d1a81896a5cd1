/*
 * Exception with no message or data of its own; only its type carries meaning.
 */
using System;

namespace System
{
    public class CancelException : Exception
    {
        public CancelException()
        {
        }
    }
}
