/*
 * Message dialog whose buttons are data: each MessageBoxCustomButton pairs a label with a
 * callback, the list is bound to an items control, and a click runs the clicked item's callback. A
 * callback returning true closes the dialog through HandyControl's Close command, while false
 * keeps it open. When no list is given, one button that simply closes is supplied.
 */
using HandyControl.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DalraVan.Modules.Core.Views
{
    public class MessageBoxCustomButton
    {
        public String label { set; get; }
        public Func<bool> action { set; get; }
    }
    /// <summary>
    /// Interaction logic for MessageBoxCustom.xaml
    /// </summary>
    public partial class MessageBoxCustom : Border
    {
        public MessageBoxCustom(String message, List<MessageBoxCustomButton> buttons=null)
        {
            InitializeComponent();
            input_dic.Text = message;

            if (buttons == null) { 
            buttons = new List<MessageBoxCustomButton>();
                buttons.Add(new MessageBoxCustomButton() { label = "بستن", action = () => {
                    return true;
                } });
            }


            input_buttons.ItemsSource = buttons;
        }

        private void btn_close_click(object sender, RoutedEventArgs e)
        {
            var btn = (Button)sender;
            // Each generated button's DataContext is the list item it was built from.
            var button = btn.DataContext as MessageBoxCustomButton;
            if (button.action())
            {

                HandyControl.Interactivity.ControlCommands.Close.Execute(this, this);

            }

        }
    }
}
