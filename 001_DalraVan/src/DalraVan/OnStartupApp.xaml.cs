using System.Threading.Tasks;
using System.Windows;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Login.Model;
using DalraVan.Modules.Login.Views.User;
using DalraVan.Modules.Network.Classes;
using DalraVan.Modules.Network.Views;
using DalraVan.Modules.Setting.Model;
using Modules.Core;

namespace DalraVan;

/// <summary>
/// The start window: database settings, firewall, migrations with their progress on screen, then
/// first-run registration, the login or the main window.
/// </summary>
public partial class OnStartupApp : Window
{
    public OnStartupApp()
    {
        InitializeComponent();
    }

    private void win_load(object sender, RoutedEventArgs e)
    {
        DB.isNetwork = SettingLocalModel.getBool("network_status");

        // No database host yet: the user sets one before anything touches the database.
        if (string.IsNullOrEmpty(SettingLocalModel.get("network_db_ip")))
        {
            new NetworkSettingForm().ShowDialog();
            if (string.IsNullOrEmpty(SettingLocalModel.get("network_db_ip")))
            {
                Application.Current.Shutdown();
                return;
            }
            DB.isNetwork = SettingLocalModel.getBool("network_status");
        }

        // A network client that cannot reach its server gets the test and settings window.
        if (DB.isNetwork && !TestConnectionNetwork.testAll()) new CheckNetworkConnection().ShowDialog();

        Task.Run(() =>
        {
            NetFirewallChecker.callbackProcess = setLabelProcess;
            NetFirewallChecker.checkAll();

            // Run shows the error and exits the program when a migration fails.
            OnStartupMigration.callbackProcess = setLabelProcess;
            new OnStartupMigration().Run();

            bool noUsers = new UserModel().disableCacheConnection().Query().Count<int>() == 0;
            bool loginDisabled = SettingModel.getBool("login_page_disable");
            CoreHelper.ui(() => next(noUsers, loginDisabled));
        });
    }

    private void setLabelProcess(string text)
    {
        CoreHelper.ui(() => label_process.Text = text);
    }

    private void next(bool noUsers, bool loginDisabled)
    {
        Window win;
        if (noUsers) win = new UserRegisterForm();
        else if (!loginDisabled) win = new LoginForm();
        else win = new MainWindow();
        win.Show();
        Close();
    }
}
