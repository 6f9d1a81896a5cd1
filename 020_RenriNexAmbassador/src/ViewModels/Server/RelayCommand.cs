/*
 * Adapts a delegate pair to ICommand. Execute calls the required action, and CanExecute is true
 * when no predicate was given. CanExecuteChanged subscribers are attached to
 * CommandManager.RequerySuggested, so WPF's own requery triggers re-evaluation.
 */
using System;
using System.Windows.Input;

namespace RenriNex.ViewModels
{
	public class RelayCommand : ICommand
	{
		readonly Action<object> execute;
		readonly Predicate<object> canExecute;

		public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
		{
			if (execute == null)
				throw new ArgumentNullException("execute");
			this.execute = execute;
			this.canExecute = canExecute;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public bool CanExecute(object parameter)
		{
			return canExecute == null || canExecute(parameter);
		}

		public event EventHandler CanExecuteChanged
		{
			add
			{
				CommandManager.RequerySuggested += value;
			}

			remove
			{
				CommandManager.RequerySuggested -= value;
			}
		}

		public virtual void Execute(object parameter)
		{
			execute(parameter);
		}
	}
}
