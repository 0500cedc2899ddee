/*
 * Adapts a pair of delegates to ICommand: Execute passes its parameter to the action, and
 * CanExecute asks the predicate, or returns true when none was given.
 */
using System;
using System.Windows.Input;
namespace ElvaRo.WPF.SignalProcessing
{
	public class DelegateCommand : ICommand
	{
		private Predicate<object> canExecute;

		private Action<object> execute;

		public event EventHandler CanExecuteChanged;

		public DelegateCommand(Action<object> execute)
			: this(execute, null)
		{
		}

		public DelegateCommand(Action<object> execute, Predicate<object> canExecute)
		{
			CanExecuteChanged = null;
			this.execute = execute;
			this.canExecute = canExecute;
		}

		~DelegateCommand()
		{
			canExecute = null;
			execute = null;
			CanExecuteChanged = null;
		}

		public bool CanExecute(object parameter)
		{
			if (canExecute == null)
			{
				return true;
			}
			return canExecute(parameter);
		}

		public void Execute(object parameter)
		{
			execute(parameter);
		}

		/// <summary>
		/// The handler is copied to a local first, so an unsubscribe on another thread between the
		/// null check and the call cannot leave it null.
		/// </summary>
		public void RaiseCanExecuteChanged()
		{
			EventHandler handler = CanExecuteChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}
	}
}
