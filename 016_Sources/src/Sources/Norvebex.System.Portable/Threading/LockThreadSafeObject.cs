/*
 * Guards an object with a monitor lock taken on that object itself. Each callback runs on the
 * caller's thread while the lock is held. Safe and SafeWait behave the same here: both return only
 * after the callback has finished. The generic subclass casts the object to T for typed callbacks.
 */
using System;

namespace System
{
    public class LockThreadSafeObject<T> : LockThreadSafeObject, IThreadSafeObject<T>
    {
        public LockThreadSafeObject(T obj) : base(obj)
        {
        }

        public void Safe(Action<T> action)
        {
            base.Safe(obj => action((T)obj));
        }

        public void SafeWait(Action<T> action)
        {
            base.SafeWait(obj => action((T)obj));
        }
    }

    public class LockThreadSafeObject : IThreadSafeObject
    {
        private readonly object obj;

        public LockThreadSafeObject(object obj)
        {
            this.obj = obj;
        }

        public void Safe(Action<object> action)
        {
            lock (obj)
            {
                action(obj);
            }
        }

        public void SafeWait(Action<object> action)
        {
            lock (obj)
            {
                action(obj);
            }
        }
    }
}
