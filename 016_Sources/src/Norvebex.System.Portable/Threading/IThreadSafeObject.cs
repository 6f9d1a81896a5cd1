/*
 * Callers reach the wrapped object only through callbacks passed to Safe or SafeWait.
 */
using System;

namespace System
{
    public interface IThreadSafeObject
    {
        void Safe(Action<object> action);
        void SafeWait(Action<object> action);
    }
}
