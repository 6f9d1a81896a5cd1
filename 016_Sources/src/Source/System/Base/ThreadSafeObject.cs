/*
 * Declares two methods that each run a caller's action on a T value.
 */
using System;

namespace System
{
    public interface IThreadSafeObject<T>
    {
        void Safe(Action<T> action);
        void SafeWait(Action<T> action);
    }
}
