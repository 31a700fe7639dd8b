/*
 * ICommand that runs a parameterless action and asks a parameterless predicate, ignoring the
 * command parameter. CanExecuteChanged forwards to CommandManager.RequerySuggested, so WPF
 * re-evaluates the command on its own requery cycle.
 */
using System;
using System.Windows.Input;

namespace BootLoader.ViewModel
{
    public class DelegateCommand : ICommand
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        public DelegateCommand(Action execute, Func<bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return canExecute();
        }

        public void Execute(object parameter)
        {
            execute();
        }
    }
}
