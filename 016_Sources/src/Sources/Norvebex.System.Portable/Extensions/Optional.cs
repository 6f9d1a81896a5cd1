/*
 * Wrapper that either holds a value or holds nothing. default(Optional<T>) holds nothing. The
 * implicit conversion from T is the only way to give it a value, and it marks the value as present
 * even when it is null. Reading Value when nothing is held throws InvalidOperationException.
 */
namespace System
{
    public struct Optional<T>
    {
        private readonly T value;
        private readonly bool hasValue;

        public static implicit operator Optional<T>(T value)
        {
            return new Optional<T>(value);
        }

        private Optional(T value)
        {
            this.value = value;
            hasValue = true;
        }

        public bool HasValue => hasValue;

        public T Value
        {
            get
            {
                if (!hasValue)
                {
                    throw new InvalidOperationException();
                }

                return value;
            }
        }
    }
}
