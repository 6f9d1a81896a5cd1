/*
 * Standalone provider that stores a value of type T and raises ValueChanged when it changes.
 */
using System;

namespace RenriNex.ObjectAccess
{
    public class ValueProvider<T> : IValueProvider, IDisposable
    {
        private T value;

        public ValueProvider()
        {
            MaxLength = 32*1024;
        }

        public void Dispose()
        {
        }

	    public event EventHandler ValueChanged;

        public object Value
        {
            get { return this.value; }
            set
			{
                // Object.Equals keeps an equal value from being assigned or raising an event. A
                // value not of type T fails at the cast.
                if (!Object.Equals(this.value, value))
                {
                    this.value = (T)value;
                    this.ValueChanged.InvokeSafe(this);
                }
            }
        }

        public int MaxLength { get; set; }
    }
}
