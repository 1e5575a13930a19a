/*
 * Loads settings into the general settings page's controls when the page is built, and writes them
 * all back when Save is pressed. Most values go through the database-backed SettingModel, while
 * window_size, api_server_enable and the background path use the per-machine SettingLocalModel
 * file. The default state, city and zone boxes form a cascade whose lists are filled by the
 * selection handlers. Other buttons send test messages, change zoom at once, pick a background
 * image for later saving, and open the network and API log windows.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DalraVan.Modules.Network.Views;
using DalraVan.Modules.RestApi;
using DalraVan.Modules.RestApi.Debug;
using DalraVan.Modules.Setting.Model;
using SqlKata.Execution;

namespace DalraVan.Modules.Setting.Views;

public partial class GlobalSettingForm : Page
{
    /// <summary>
    /// Path chosen in the file dialog; it stays null until an image is picked and is only copied
    /// into place on Save.
    /// </summary>
    private string imageBgUri;

    public GlobalSettingForm()
    {
        InitializeComponent();
        // Network-only controls are collapsed for any other license type before values are loaded.
        if ( License.Helper.LicenseHelper.getLicenseType() != "network" ) {
            btn_network.Visibility = Visibility.Collapsed;
            box_share_data.Visibility = Visibility.Collapsed;
        }
        fillData();
    }

    protected void fillData()
    {
        input_login_page.IsChecked = SettingModel.getBool( "login_page_disable" );

        telegram_channel_name.Text  = SettingModel.get( "telegram_channel_name" );
        telegram_bot_token.Text     = SettingModel.get( "telegram_bot_token" );

        label_window_size.Text      = SettingLocalModel.get( "window_size", "1" );
        // The stored index is parsed as an int, and a missing setting gives index 0.
        telegram_url.SelectedIndex  = int.Parse( SettingModel.get( "telegram_url", "0" ) );

        farazsms_token.Text         = SettingModel.get( "farazsms_token" );
        farazsms_line_number.Text   = SettingModel.get( "farazsms_line_number", "90008361" );

        input_share_data.IsChecked  = SettingModel.getBool( "share_data" );

        // Defaults to enabled when this machine has no stored value.
        api_server_enable.IsChecked    = SettingLocalModel.getBool( "api_server_enable", true );

        input_currency.Text         = SettingModel.getCurrency();

        // The checkbox shows the inverse of the tutorial manager's disabled flag.
        input_tutorial_auto.IsChecked = !Modules.Tutorial.Classes.TutorialManager.isDisabled();

        fillDefaultZone();
    }

    protected void fillDefaultZone()
    {
        input_default_state.ItemsSource = (
            new Zone.Model.ZoneModel()
                .Query()
                .WhereNull( "parent_id" )
                .Get<Zone.Model.ZoneModel>()
        ).ToList();

        // Order matters: the city and zone boxes get their ItemsSource only from
        // default_state_selected and default_city_selected, and findZone returns null while
        // ItemsSource is null. The state must therefore be selected before the city, and the city
        // before the zone.
        input_default_state.SelectedItem = findZone( input_default_state, "estate_default_state_id" );
        input_default_city.SelectedItem  = findZone( input_default_city, "estate_default_city_id" );
        input_default_zone.SelectedItem  = findZone( input_default_zone, "estate_default_zone_id" );
    }

    protected Zone.Model.ZoneModel findZone( ComboBox comboBox, string key )
    {
        // A missing or non-numeric setting leaves id at 0, which is also what the save handler
        // writes when nothing is selected.
        int.TryParse( SettingModel.get( key ), out int id );
        return comboBox.ItemsSource?.Cast<Zone.Model.ZoneModel>().FirstOrDefault( i => i.id == id );
    }

    private void default_state_selected( object sender, SelectionChangedEventArgs e )
    {
        var curr = input_default_state.SelectedItem as Zone.Model.ZoneModel;
        input_default_city.ItemsSource = curr?.items().ToList();
        // Clears the zones because they belonged to the previous city.
        input_default_zone.ItemsSource = null;
    }

    private void default_city_selected( object sender, SelectionChangedEventArgs e )
    {
        var curr = input_default_city.SelectedItem as Zone.Model.ZoneModel;
        input_default_zone.ItemsSource = curr?.activeItems().ToList();
    }


    private void btn_change_background( object sender, RoutedEventArgs e )
    {
        var openFileDialog      = new Microsoft.Win32.OpenFileDialog();
        openFileDialog.Filter   = "Image Files|*.jpg;*.jpeg;*.png;";
        var fileFound           = openFileDialog.ShowDialog() == true;
        if ( fileFound ) {
            imageBgUri = openFileDialog.FileName;
        }
    }

    private void btn_tutorial_reset( object sender, RoutedEventArgs e )
    {
        Modules.Tutorial.Classes.TutorialManager.resetAll();
        input_tutorial_auto.IsChecked = true;
        Core.Classes.MessageBoxC.Show( "آموزش همه بخش‌ها دوباره فعال شد" );
    }

    private void btn_save_click( object sender, RoutedEventArgs e )
    {
        if ( imageBgUri != null ) {
            // Takes the text after the last dot, so C:\pics\a.b.png gives png and the target
            // assets\setting\bg.png.
            var ext = imageBgUri.Split( new[] { '.' } ).Last();
            var bg  = $"assets\\setting\\bg.{ext}";
            // The path is stored and the background applied only when the copy reports success.
            if ( Core.FileSystem.copy( imageBgUri, bg, true ) ) {
                SettingLocalModel.set( "Setting_bg", bg );
                Core.Router.setImageBg( bg );
            }
        }

        SettingLocalModel.set( "window_size",           label_window_size.Text );

        SettingModel.setBool( "login_page_disable",     input_login_page.IsChecked.Value );
        SettingModel.setBool( "share_data",             input_share_data.IsChecked.Value );
        SettingLocalModel.setBool( "api_server_enable", api_server_enable.IsChecked.Value );
        SettingModel.set( "telegram_channel_name",      telegram_channel_name.Text );
        SettingModel.set( "telegram_bot_token",         telegram_bot_token.Text );
        SettingModel.set( "telegram_url",               telegram_url.SelectedIndex );
        SettingModel.set( "currency",                   input_currency.Text );

        SettingModel.set( "estate_default_state_id",    ( input_default_state.SelectedItem as Zone.Model.ZoneModel )?.id ?? 0 );
        SettingModel.set( "estate_default_city_id",     ( input_default_city.SelectedItem as Zone.Model.ZoneModel )?.id ?? 0 );
        SettingModel.set( "estate_default_zone_id",     ( input_default_zone.SelectedItem as Zone.Model.ZoneModel )?.id ?? 0 );

        SettingModel.set( "farazsms_line_number",       farazsms_line_number.Text );
        SettingModel.set( "farazsms_token",             farazsms_token.Text );

        // Stored as the inverse of the checkbox, matching how fillData reads it.
        Modules.Tutorial.Classes.TutorialManager.setDisabled( ! input_tutorial_auto.IsChecked.Value );

        // applyApiServer's text, which starts with a newline, is appended to the save message.
        Core.Classes.MessageBoxC.Show( "تنظیمات ذخیره شد" + applyApiServer( api_server_enable.IsChecked.Value ) );
    }

    /// <summary>
    /// سرور API را مطابق با تنظیمات ذخیره‌شده روی سیستم فعلی اجرا/خاموش می‌کند.
    /// </summary>
    protected string applyApiServer( bool enable )
    {
        // Returns a status line for the save message; start and stop errors are logged and turned
        // into text instead of escaping the click handler.
        try {
            if( !enable ) {
                ApiServer.Stop();
                return "\nسرور api خاموش شد";
            }

            // Start runs only when the server is not already running, and IsRunning is checked
            // again afterwards to report whether it came up.
            if( !ApiServer.IsRunning ) {
                ApiServer.Start();
            }

            return ApiServer.IsRunning
                ? "\nسرور api فعال است: " + ApiServer.BaseUrl
                : "\nسرور api روشن نشد";
        } catch ( Exception ex ) {
            Core.Classes.BugReport.LogError( ex );
            return "\nسرور api روشن نشد: " + ApiServer.describe( ex );
        }
    }

    private void btn_network_click( object sender, RoutedEventArgs e )
    {
        // Opens the network settings window modally, so this handler waits until it closes.
        new NetworkSettingForm().ShowDialog();
    }

    private void bt_telegram_test( object sender, RoutedEventArgs e )
    {
        // The test uses the saved token and channel, so unsaved edits are not what gets tested.
        bool sent = new Notification.TelegramBot().text( "تست پیام: " + Core.Carbon.NowPersion().ToString( "yyyy-MM-dd HH:mm:ss" ) );
        Core.Classes.MessageBoxC.Show( sent ? "پیام ارسال شد" : "پیام ارسال نشد" );
    }

    private void btn_plus_window( object sender, RoutedEventArgs e )
    {
        // Adds 0.1 to the shown scale (for example, 1 becomes 1.1) and applies it to the window's
        // root grid at once; it is only persisted when Save writes window_size.
        var num                                         = double.Parse( label_window_size.Text );
        num                                             += 0.1;
        label_window_size.Text                          = num.ToString();
        var scale                                       = new ScaleTransform( num, num );
        Core.Router.getWindow().RootGrid.LayoutTransform = scale;
    }

    private void btn_minus_window( object sender, RoutedEventArgs e )
    {
        // Same as btn_plus_window but subtracts 0.1.
        var num                                         = double.Parse( label_window_size.Text );
        num                                             -= 0.1;
        label_window_size.Text                          = num.ToString();
        var scale                                       = new ScaleTransform( num, num );
        Core.Router.getWindow().RootGrid.LayoutTransform = scale;
    }

    private void bt_sms_test( object sender, RoutedEventArgs e )
    {
        var phone_number = Core.Classes.CoreHelper.prompt( "شماره موبایل" );
        // An empty reply ends the test without sending.
        if ( string.IsNullOrEmpty( phone_number ) ) {
            return;
        }

        phone_number      = Core.Classes.CoreHelper.convertToEnglishNumbers( phone_number );
        var sent = Notification.FarazsmsSms.text( phone_number, "تست پیام" + "\n" + Core.Carbon.NowPersion().ToString( "yyyy-MM-dd HH:mm:ss" ) );
        if ( sent == true ) {
            Core.Classes.MessageBoxC.Show( "پیام ارسال شد" );
        }
        else {
            // On failure, the sender's lastMessage is shown under the error text.
            MessageBox.Show( "پیام ارسال نشد" + "\n" + Notification.FarazsmsSms.lastMessage );
        }
    }

    private void api_log_click( object sender, RoutedEventArgs e )
    {
        // Opens the API debug log window without blocking this page.
        new Modules.RestApi.Debug.ApiDebugWindow().Show();
    }
}
