/*
 * Exception with no message or data; only its type carries meaning.
 */
using System;

namespace System
{
    public class VersionException : Exception
    {
        public VersionException()
        {
        }
    }
}
