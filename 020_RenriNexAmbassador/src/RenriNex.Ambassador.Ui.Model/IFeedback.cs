/*
 * Declares a contract for objects that signal completion through a Done event.
 */
using System;

namespace RenriNex.ViewModels
{
    public interface IFeedback
    {
        event EventHandler Done;
    }


}
