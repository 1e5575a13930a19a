/*
 * Window that runs the combined FTP and MySQL connection test on demand and opens the network
 * settings dialog modally.
 */
using DalraVan.Modules.Core.Classes;
using System;
using System.Windows;

namespace DalraVan.Modules.Network.Views
{
    public partial class CheckNetworkConnection : Window
    {
        public CheckNetworkConnection()
        {
            InitializeComponent();
        }

        private void btn_test_connection_click(object sender, RoutedEventArgs e)
        {
            string message = "اتصال برقرار هست";
            // When testAll returns false, the reply becomes the FTP message and the MySQL message
            // from TestConnectionNetwork, split by a blank line; both are read right after
            // testAll.
            if (!TestConnectionNetwork.testAll())
            {
                message = TestConnectionNetwork.messageFtp + Environment.NewLine + Environment.NewLine + TestConnectionNetwork.messageMysql;
            }
            MessageBoxC.Show(message);
        }

        private void btn_setting_click(object sender, RoutedEventArgs e)
        {
            new NetworkSettingForm().ShowDialog();
        }
    }
}
