/*
 * Event data holding one read-only value of type T, set at construction.
 */
namespace System
{
    public class ValueEventArgs<T> : EventArgs
    {
        private readonly T value;

        public ValueEventArgs(T value)
        {
            this.value = value;
        }

        public T Value => value;
    }
}
