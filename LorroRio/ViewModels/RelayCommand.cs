/*
 * An ICommand that runs a supplied delegate and asks an optional predicate whether it may run.
 */
using System;
using System.Windows.Input;

namespace LorroRio.ViewModels
{
    public class RelayCommand : ICommand
    {
        #region Поля

        private readonly Action<object> execute;
        private readonly Func<object, bool> canExecute;

        #endregion

        #region Конструкторы

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        #endregion

        #region Методы

        #region ICommand Members

        /// <summary>
        /// Subscriptions go straight to CommandManager.RequerySuggested, so WPF re-queries
        /// CanExecute on its own input events.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // Without a predicate the command is always executable.
            return canExecute == null || canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }

        #endregion

        #endregion
    }
}
