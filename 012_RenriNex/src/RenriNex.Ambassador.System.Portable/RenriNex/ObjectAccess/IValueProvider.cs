using System;

namespace RenriNex.ObjectAccess
{
    public interface IValueProvider : IDisposable
    {
        event EventHandler ValueChanged;

        object Value { get; set; }

        int MaxLength { get; set; }
    }
}
