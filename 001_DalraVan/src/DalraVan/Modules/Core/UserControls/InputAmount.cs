/*
 * Wraps a markup text box named input_num and re-raises its TextChanged as the control's own
 * event, with the inner box as sender.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.CodeDom.Compiler;
using System.Windows.Markup;

namespace DalraVan.Modules.Core.UserControls
{
    public partial class InputAmount : UserControl
    {
        public event EventHandler<TextChangedEventArgs> TextChanged;

        public InputAmount()
        {
            InitializeComponent();
            input_num.TextChanged += (s, e) => TextChanged?.Invoke(s, e);
        }
    }
}
