/*
 * Loading panel built on a Border that can display a message. It closes itself by raising
 * HandyControl's Close command with itself as both parameter and target, either from code or from
 * a mouse click on its close element.
 */
using HandyControl.Data;
using HandyControl.Interactivity;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DalraVan.Modules.Core.Views
{
    /// <summary>
    /// Interaction logic for BoxLoading.xaml
    /// </summary>
    public partial class BoxLoading : Border
    {
        public BoxLoading()
        {
            InitializeComponent();
        }
        public void close()
        {
            ControlCommands.Close.Execute(this, this);
        }
        public void setMessage(String message)
        {
            // Makes the label visible whenever a message is set.
            label_message.Visibility = Visibility.Visible;
            label_message.Content = message;
        }
        private void btn_close(object sender, MouseButtonEventArgs e)
        {
            close();
        }
    }
}
