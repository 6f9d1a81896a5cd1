/*
 * Computes a value through a factory on first read and keeps it until ClearCache is called.
 * Cache.Create only saves spelling out T. An Optional that holds a value seeds the cache, so the
 * factory is not called until the cache is cleared. The Cached event is raised each time a value
 * is stored, whether it was computed on read or assigned.
 */
namespace System
{
    public class Cache
    {
        public static Cache<T> Create<T>(Func<T> factory, Optional<T> optional = default)
        {
            return new Cache<T>(factory, optional);
        }
    }

    public class Cache<T>
    {
        private Func<T> factory;
        /// <summary>
        /// A separate flag lets a cached null or default(T) still count as cached.
        /// </summary>
        private bool isCached;
        private T value;

        public static implicit operator T(Cache<T> cached)
        {
            return cached.Value;
        }

        public Cache(Func<T> factory, Optional<T> optional = default)
        {
            this.factory = factory;

            if (optional.HasValue)
            {
                value = optional.Value;
                isCached = true;
            }
        }

        public event EventHandler Cached;

        public T Value
        {
            get
            {
                if (!isCached)
                {
                    value = factory.Invoke();
                    isCached = true;
                    Cached.InvokeSafe(this);
                }

                return value;
            }

            set
            {
                this.value = value;
                isCached = true;
                Cached.InvokeSafe(this);
            }
        }

        public bool IsCached => isCached;

        public void ClearCache()
        {
            // Only resets the flag. The old value stays referenced until the next read replaces
            // it.
            isCached = false;
        }
    }
}
