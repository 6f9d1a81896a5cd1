using System;
using System.Windows.Input;

namespace RenriNex.ViewModels
{
    /// <summary>
    /// Tastendruck in einer TextBox des Clients
    /// </summary>
    public class TextBoxKeyEventArgs : EventArgs
    {
        public TextBoxKeyEventArgs(Key key, ModifierKeys modifierKeys, Key systemKey)
        {
            this.Key = key;
            this.ModifierKeys = modifierKeys;
            this.SystemKey = systemKey;
        }

        public Key Key { get; }

        public ModifierKeys ModifierKeys { get; }

        public Key SystemKey { get; }
    }
}
