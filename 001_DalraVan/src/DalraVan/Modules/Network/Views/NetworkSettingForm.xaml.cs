/*
 * A WPF window for the network database and FTP settings. It loads the locally stored values into
 * its inputs, shows the machine's IP, and writes the inputs back on save or before a connection
 * test. When network mode is checked and TestConnectionNetwork.testAll passes, it sets
 * DB.isNetwork, copies the settings into SettingModel and restarts the application.
 */
using System;
using System.Windows;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Setting.Model;

namespace DalraVan.Modules.Network.Views;

public partial class NetworkSettingForm : Window {

    public NetworkSettingForm() {
        InitializeComponent();
        fillData();
        setIp();
    }

    protected void fillData() {
        input_network_status.IsChecked = SettingLocalModel.getBool("network_status");
        input_network_db_username.Text = SettingLocalModel.get("network_db_username", "root");
        input_network_db_name.Text = SettingLocalModel.get("network_db_name", "amlak");
        input_network_db_password.Text = SettingLocalModel.get("network_db_password");
        input_network_db_ip.Text = SettingLocalModel.get("network_db_ip", "127.0.0.1");
        input_network_ftp_username.Text = SettingLocalModel.get("network_ftp_username");
        input_network_ftp_password.Text = SettingLocalModel.get("network_ftp_password");
        input_network_ftp_ip.Text = SettingLocalModel.get("network_ftp_ip", "127.0.0.1");
    }

    private void btn_save_click(object sender, RoutedEventArgs e) {
        setNetwork();
    }

    private void btn_test_mysql_click(object sender, RoutedEventArgs e) {
        // setNetwork clears DB.isNetwork, so the previous value is restored in finally, even if
        // the test throws. setNetwork(false) saves the typed fields but leaves network_status
        // untouched.
        bool wasNetwork = DB.isNetwork;
        try {
            setNetwork(false);
            TestConnectionNetwork.testMysql();
        }
        finally {
            DB.isNetwork = wasNetwork;
        }
        // The result is shown only after the flag has been restored. It is read from the message
        // the test left behind.
        MessageBoxC.Show(TestConnectionNetwork.messageMysql);
    }

    private void btn_test_ftp_click(object sender, RoutedEventArgs e) {
        bool wasNetwork = DB.isNetwork;
        try {
            setNetwork(false);
            TestConnectionNetwork.testFtp();
        }
        finally {
            DB.isNetwork = wasNetwork;
        }
        MessageBoxC.Show(TestConnectionNetwork.messageFtp);
    }

    public void setBaseSetting() {
        SettingLocalModel.set("network_db_username", input_network_db_username.Text);
        SettingLocalModel.set("network_db_name", input_network_db_name.Text);
        SettingLocalModel.set("network_db_password", input_network_db_password.Text);
        // Only the two IP fields go through convertToEnglishNumbers; the others are stored exactly
        // as typed.
        SettingLocalModel.set("network_db_ip", input_network_db_ip.Text.convertToEnglishNumbers());
        SettingLocalModel.set("network_ftp_username", input_network_ftp_username.Text);
        SettingLocalModel.set("network_ftp_password", input_network_ftp_password.Text);
        SettingLocalModel.set("network_ftp_ip", input_network_ftp_ip.Text.convertToEnglishNumbers());
    }

    /// <summary>
    /// Copies the listed local keys into SettingModel, but only when a database IP is stored. Any
    /// exception is swallowed, so a failure partway through can leave only some keys copied.
    /// </summary>
    public static void setMysql() {
        try {
            string ip = SettingLocalModel.get("network_db_ip");
            if (!string.IsNullOrEmpty(ip)) {
                SettingModel.set("network_ftp_username", SettingLocalModel.get("network_ftp_username"));
                SettingModel.set("network_ftp_password", SettingLocalModel.get("network_ftp_password"));
                SettingModel.set("network_db_username", SettingLocalModel.get("network_db_username"));
                SettingModel.set("network_db_name", SettingLocalModel.get("network_db_name"));
                SettingModel.set("network_db_password", SettingLocalModel.get("network_db_password"));
                SettingModel.set("network_db_ip", SettingLocalModel.get("network_db_ip"));
            }
        }
        catch (Exception) {
        }
    }

    protected void setNetwork(bool setStatus = true) {
        // DB.isNetwork stays false unless every step below succeeds. If the box is checked but
        // testAll fails, network_status is still saved as true with no message shown.
        DB.isNetwork = false;
        setBaseSetting();
        if (setStatus) {
            bool b = (bool)input_network_status.IsChecked!;
            SettingLocalModel.setBool("network_status", b);
            if (b) {
                bool result = TestConnectionNetwork.testAll();
                if (result) {
                    DB.isNetwork = true;
                    setMysql();
                    MessageBoxC.Show("تنظیمات ذخیره شد");
                    CoreHelper.restart();
                }
            }
        }
    }

    private void btn_help_click(object sender, RoutedEventArgs e) {
        new EnableService().Show();
    }

    public void setIp() {
        // This appends to label_test's existing text rather than replacing it.
        label_test.Text += "IP: " + Classes.NetworkHelper.localIp();
    }
}
