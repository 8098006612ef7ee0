/*
 * Adapts a parameterless Action to WPF's ICommand; CanExecute always returns true and the command
 * parameter is ignored.
 */
using System;
using System.Windows.Input;

namespace Setup.Wix.Bootstrapper
{
    public class DelegateCommand : ICommand
    {
        private readonly Action _execute;

        public DelegateCommand(Action execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute();
        }
    }
}
