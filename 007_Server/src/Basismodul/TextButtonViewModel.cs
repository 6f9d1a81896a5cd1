/*
 * Wraps a fixed label and an action as a view model with no owner. Both are exposed as remote
 * values marked for fetching: Text returns the label, and Command runs the action.
 */
using System;
using System.Windows.Input;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
    public class TextButtonViewModel : ViewViewModel
    {
        private readonly string text;
        private readonly Action action;
        public TextButtonViewModel(string text, Action action) : base(null)
        {
            this.text = text;
            this.action = action;
        }

        [Remote(Fetch = true)]
        public string Text
        {
            get
            {
                return this.text;
            }
        }

        [Remote(Fetch = true)]
        public ICommand Command
        {
            get
            {
                return Store.GetCommand(() => Command, action);
            }
        }
    }
}
