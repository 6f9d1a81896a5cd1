/*
 * Declares the model a text box view binds to. It exposes events for read-only, state and focus
 * changes, and methods through which the view forwards enter, leave and key presses.
 */
using System;

namespace RenriNex.ViewModels
{
    public interface ITextBoxModel
    {
        event EventHandler IsReadOnlyChanged;
        event EventHandler StateChanged;
        event EventHandler FocusRequested;

        bool IsReadOnly { get; }
        int MaxLength { get;  }
        bool IsFocused { get; }

        TextBoxModelState State { get; set; }

        void PerformEnter();
        void PerformLeave();
        void PerformKeyDown(int key, int modifierKeys = 0, int systemKey = 0);
    }
}
