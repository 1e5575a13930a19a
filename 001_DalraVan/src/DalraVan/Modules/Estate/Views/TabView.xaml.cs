/*
 * A tab descriptor pairing a header with a Frame, plus a generic ICommand that runs a delegate.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace DalraVan.Modules.Estate.Views
{
    public class TabViewModel
    {
        public string Header { get; set; }
        public Frame Content { get; set; }
    }

    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public RelayCommand(Action<T> execute) => _execute = execute;

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        /// <summary>
        /// CanExecute is always true and CanExecuteChanged is never raised; Execute casts the
        /// parameter to T.
        /// </summary>
        public void Execute(object parameter) => _execute((T)parameter);
    }

}
