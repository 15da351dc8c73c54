// Stand-in for MotoSim.Common.Commands.RelayCommand (MotoSim library): an ICommand that calls the
// delegates it is given.
using System;
using System.Windows.Input;

namespace MotoSim.Common.Commands
{
    /// <summary>
    /// A command whose Execute and CanExecute call the given delegates.
    /// </summary>
    public class RelayCommand : ICommand
    {
        #region Fields

        private readonly Action<object> mExecute;
        private readonly Predicate<object> mCanExecute;

        #endregion

        #region Construction

        /// <summary>
        /// Without a canExecute predicate the command can always execute.
        /// </summary>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            mExecute = execute ?? throw new ArgumentNullException(nameof(execute));
            mCanExecute = canExecute;
        }

        #endregion

        #region ICommand

        /// <summary>
        /// Raised through WPF's CommandManager.RequerySuggested (the view models call
        /// CommandManager.InvalidateRequerySuggested). Only WPF controls subscribe to it.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return (mCanExecute == null) || mCanExecute(parameter);
        }

        public void Execute(object parameter)
        {
            mExecute(parameter);
        }

        #endregion
    }
}
