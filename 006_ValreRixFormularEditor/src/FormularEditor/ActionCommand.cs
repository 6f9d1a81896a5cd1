using System;
using System.Windows.Input;

namespace ValreRix.FormularEditor
{
    /// <summary>
    /// Befehl, der die übergebene Aktion mit dem CommandParameter ausführt.
    /// </summary>
    public class ActionCommand : ICommand
    {
        private readonly Action<object> action;

        public ActionCommand(Action<object> action)
        {
            this.action = action;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => action(parameter);
    }
}
