// DelegateCommand: the ICommand behind PointLineSeries.SaveToCsv.
using System;
using System.Windows.Input;

namespace ElvaRo.WPF.Charting.SeriesXY
{
    /// <summary>
    /// ICommand that forwards to the given delegates. CanExecuteChanged is raised only when
    /// RaiseCanExecuteChanged is called.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        Predicate<object> m_CanExecute;
        Action<object> m_Execute;

        public DelegateCommand(Action<object> execute)
            : this(execute, null)
        { }

        public DelegateCommand(Action<object> execute, Predicate<object> canExecute)
        {
            CanExecuteChanged = null;
            m_Execute = execute;
            m_CanExecute = canExecute;
        }

        ~DelegateCommand()
        {
            m_CanExecute = null;
            m_Execute = null;
            CanExecuteChanged = null;
        }

        public bool CanExecute(object parameter)
        {
            // With no predicate the command can always execute.
            if (m_CanExecute == null)
            {
                return true;
            }
            return m_CanExecute(parameter);
        }

        public void Execute(object parameter)
        {
            // The execute delegate is called without a null check, so it must be supplied.
            m_Execute(parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }
    }
}
