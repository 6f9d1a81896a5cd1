/*
 * Confines access to an object to the context in which an IMessageQueue runs its actions. Safe
 * queues the callback through BeginInvoke, and SafeWait passes it through Invoke. The generic
 * subclass adds typed callbacks by casting, and subclasses can reach the object through Obj.
 */
using System;

namespace System
{
    public class ThreadSafeObject<T> : ThreadSafeObject, IThreadSafeObject<T>
    {
        public ThreadSafeObject(T obj, IMessageQueue queue) : base(obj, queue)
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

    public class ThreadSafeObject
    {
        private readonly object obj;
        private readonly IMessageQueue queue;

        public ThreadSafeObject(object obj, IMessageQueue queue)
        {
            this.obj = obj;
            this.queue = queue;
        }

        public void Safe(Action<object> action)
        {
            queue.BeginInvoke(() => action(obj));
        }

        public void SafeWait(Action<object> action)
        {
            queue.Invoke(() => action(obj));
        }

        protected object Obj => obj;
    }
}
