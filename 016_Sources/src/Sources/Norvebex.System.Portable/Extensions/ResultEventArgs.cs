/*
 * Event data with a settable Result, so handlers can pass a value back.
 */
namespace System
{
    public class ResultEventArgs<T> : EventArgs
    {
        public T Result
        {
            get;
            set;
        }
    }
}
