/*
 * Hosts the main shell window. The constructor marks the window as running, applies the saved zoom
 * and schedules a delayed startJobs call. On load it registers with Router, shows the dashboard
 * and checks the command-line flags. Background work (auto backup, the repeating schedule loop and
 * the optional API server) runs on thread-pool tasks. The side menu switches between a 40-wide
 * collapsed state and a 250-wide expanded state.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using DalraVan.Modules.BackUp.Classes;
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Dashboard.UserControls;
using DalraVan.Modules.Dashboard.Views;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.Estate.Views.Estate;
using DalraVan.Modules.Job.Helper;
using DalraVan.Modules.License.Helper;
using DalraVan.Modules.Notification.Classes;
using DalraVan.Modules.Reminder.Helper;
using DalraVan.Modules.RestApi;
using DalraVan.Modules.RestApi.Debug;
using DalraVan.Modules.Setting.Model;

using HandyControl.Controls;

using Microsoft.Extensions.DependencyInjection;

using Environment = System.Environment;

namespace DalraVan;

/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow : System.Windows.Window
{
    /// <summary>
    /// Static flag that the constructor sets to true; nothing in this class resets it.
    /// </summary>
    public static bool isRunWin = false;
    public MainWindow()
    {
        isRunWin = true;

        InitializeComponent();
        // The start window that opened this one is closed next; this becomes the application's main window.
        Application.Current.MainWindow = this;
        SizeChanged += MainWindow_SizeChanged;
        // Hands startJobs to CoreHelper.timerOneRun with 5, the same call that ScheduleRun makes
        // with 60 to repeat itself.
        CoreHelper.timerOneRun(5, startJobs);
        setSizeWindow();
        mainFrame.ContentRendered += MainFrame_ContentRendered;
    }

    public void checkArgCommandLine()
    {
        var args = Environment.GetCommandLineArgs().ToList();
        // GetCommandLineArgs puts the executable path first, and the check only matches an
        // argument that is exactly "UpdateSuccess".
        if (args.Contains("UpdateSuccess"))
        {
            CoreHelper.ui(() => Dialog.Show(new UpdateSuccessPage()));
        }
    }

    private void win_load(object sender, RoutedEventArgs e)
    {
        // The window is handed to Router before the first Navigate call.
        Router.setWindow(this);
        Router.Navigate(new DashboardIndex());

        checkArgCommandLine();

        // میانبر بازکردن پنل دیباگ API
        PreviewKeyDown += MainWindow_ApiDebugShortcut;
    }

    public void setSizeWindow()
    {
        // A stored "window_size" of 1.25 scales RootGrid to 125% in both directions, and the
        // default "1" leaves it unscaled. Text that double.Parse cannot read throws here, inside
        // the constructor.
        double zoomLevel = double.Parse(SettingLocalModel.get("window_size", "1"));

        // تنظیم Zoom
        ScaleTransform scaleTransform = new ScaleTransform(zoomLevel, zoomLevel);
        // LayoutTransform, unlike RenderTransform, makes the layout pass measure and arrange the
        // scaled size.
        RootGrid.LayoutTransform = scaleTransform;
    }

    public void testInit()
    {
        EstateModel estate = new EstateModel().last<EstateModel>();
        EstateTelegram telegram = new EstateTelegram(estate);
        Dialog.Show(telegram);
    }

    private void MainFrame_ContentRendered(object? sender, EventArgs e)
    {
        // اگر هیچ صفحه‌ای نمایش داده نشده FrameworkElement نمی‌شود و فقط داشبورد نمایش داده می‌شود
        if (mainFrame.Content is not FrameworkElement fe) showMenu();
    }

    protected void startJobs()
    {
        // The three tasks start independently on the thread pool, and only the API-server task
        // catches and logs its own exceptions.
        Task.Run(() => BackupHelper.startAuto());
        Task.Run(() => { ScheduleRun(); });
        Task.Run(() =>
        {
            try
            {
                // The server starts unless the local setting is explicitly false.
                if (SettingLocalModel.getBool("api_server_enable", true))
                    ApiServer.Start(port: ApiServer.DefaultPort);
            }
            catch (Exception ex) { BugReport.LogError(ex); }
        });
    }

    private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
    {
    }

    /// <summary>
    /// Ctrl+Shift+D => پنل دیباگ درگاه‌های API
    /// </summary>
    private void MainWindow_ApiDebugShortcut(object sender, KeyEventArgs e)
    {
        // Masking Keyboard.Modifiers keeps only the Control and Shift bits, so both must be held
        // down. An extra modifier such as Alt does not block the match.
        if (e.Key == Key.D && (Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) == (ModifierKeys.Control | ModifierKeys.Shift))
        {
            ApiDebugWindow.ShowSingleton();
            // Marking the event handled during the preview pass keeps the D keystroke from
            // reaching the focused control.
            e.Handled = true;
        }
    }

    private void win_close(object sender, CancelEventArgs e)
    {
        Environment.Exit(0);
    }

    public void toggleMenu()
    {
        // Any width other than 40 counts as expanded, so toggling from such a width collapses the
        // menu.
        if (DashboardMenu.Width == 40) showMenu();
        else hideMenu();
    }

    public void hideMenu()
    {
        // The collapsed state swaps the avatar for the back button, and showMenu reverses both.
        DashboardMenu.Width = 40;
        UserInfoDashboard.avatar.Visibility = Visibility.Collapsed;
        UserInfoDashboard.backMenu.Visibility = Visibility.Visible;
    }

    public void showMenu()
    {
        DashboardMenu.Width = 250;
        UserInfoDashboard.avatar.Visibility = Visibility.Visible;
        UserInfoDashboard.backMenu.Visibility = Visibility.Collapsed;
    }

    public void ScheduleRun()
    {
        new ScheduleJob().onRun();
        new ScheduleReminder().onRun();

        // Bulk SMS
        Task.Run(() => SmsBulkSender.tick());

        LicenseHelper.checkAll();

        // Passing itself back with 60 makes each pass schedule the next one. Because this is the
        // last step, the next pass is armed only after the earlier calls return.
        CoreHelper.timerOneRun(60, ScheduleRun);
    }
}
