/*
 * Declares Save, a cancelable Saving event, a Saved event and CanNavigate, which takes a checkOnly
 * flag.
 */
using System;
using System.ComponentModel;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
    public interface ISaveBehavior
    {
        event EventHandler<CancelEventArgs> Saving;
        event EventHandler Saved;
        void Save();
        bool CanNavigate(bool checkOnly);
    }
}
