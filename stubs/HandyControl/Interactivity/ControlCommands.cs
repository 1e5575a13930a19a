// Stand-in for the unserved HandyControl library: only the members DalraVan calls.
using System;
using System.Windows;
using System.Windows.Input;

namespace HandyControl.Interactivity
{
    public static class ControlCommands
    {
        /// <summary>Closes the Dialog the command is sent from (Dialog handles it).</summary>
        public static RoutedCommand Close { get; } = new RoutedCommand(nameof(Close), typeof(ControlCommands));

        /// <summary>Closes the window that holds the element given as parameter.</summary>
        public static ICommand CloseWindow { get; } = new CloseWindowCommand();

        private sealed class CloseWindowCommand : ICommand
        {
            public event EventHandler CanExecuteChanged { add { } remove { } }

            public bool CanExecute(object parameter) => true;

            public void Execute(object parameter)
            {
                if (parameter is DependencyObject element) Window.GetWindow(element)?.Close();
            }
        }
    }
}
