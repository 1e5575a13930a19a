/*
 * Debug window over ApiLogStore. A 1.5-second timer reloads the status line, the LAN address list
 * and the grid while AutoRefresh is checked. Only one window exists at a time: ShowSingleton
 * reuses the open one, and closing it stops the timer and clears the static reference, so the next
 * call builds a new window. The selected request is remembered by id, so its details survive the
 * grid being rebound.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.RestApi.Debug
{
    public partial class ApiDebugWindow : Window
    {
        /// <summary>
        /// Set by ShowSingleton and cleared in Closed; null means no window is open.
        /// </summary>
        private static ApiDebugWindow _instance;

        private readonly System.Windows.Threading.DispatcherTimer _timer;
        /// <summary>
        /// Zero means nothing has been selected yet, since the store's ids start at 1.
        /// </summary>
        private long _selectedId;

        public ApiDebugWindow()
        {
            InitializeComponent();
            LoggingEnabled.IsChecked = ApiLogStore.Enabled;

            _timer = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromMilliseconds(1500) };
            // The timer keeps ticking while AutoRefresh is off; each tick just skips the reload.
            _timer.Tick += (s, e) => { if (AutoRefresh.IsChecked == true) LoadData(); };
            _timer.Start();

            Loaded += (s, e) => LoadData();
            Closed += (s, e) => { _timer.Stop(); _instance = null; };
        }

        public static void ShowSingleton()
        {
            // A second request only brings the existing window to the front.
            if (_instance != null) { _instance.Activate(); return; }
            _instance = new ApiDebugWindow();
            _instance.Show();
        }

        private void LoadData()
        {
            try
            {
                RefreshServerUrls();
                StatusText.Text = BuildStatus();
                bool errorsOnly = ErrorsOnly.IsChecked == true;

                // Recent returns a new list each time, up to 300 entries, newest first.
                var recent = ApiLogStore.Recent(300, errorsOnly);
                Grid.ItemsSource = recent;

                // اگر درخواست انتخاب‌شده هنوز در لیست هست، جزئیاتش به‌روز شود
                if (_selectedId > 0)
                {
                    // The rebound grid holds new list objects, so the earlier selection is found
                    // again by id.
                    var sel = recent.FirstOrDefault(i => i.id == _selectedId);
                    if (sel != null) Grid.SelectedItem = sel;
                }
            }
            catch (Exception ex)
            {
                // Any failure while loading shows in the status line instead of escaping the timer
                // tick.
                StatusText.Text = "خطا در بارگذاری: " + ex.Message;
            }
        }

        /// <summary>آدرس‌های LAN را در کومبوباکس می‌سازد و موارد تغییر را به‌روز می‌کند.</summary>
        private void RefreshServerUrls()
        {
            var urls = ApiServer.Urls();
            // Placeholder so the combo box always has an item to select.
            if (urls.Count == 0) urls.Add("-");

            var current = ServerUrl.Items.Cast<string>().ToList();
            // Leaving the items alone when nothing changed keeps the user's current choice in the
            // box.
            if (current.SequenceEqual(urls)) return;

            var selected = ServerUrl.SelectedItem as string;
            ServerUrl.ItemsSource = urls;
            // The previous choice is kept if it is still listed; otherwise the first URL is
            // selected.
            ServerUrl.SelectedItem = selected != null && urls.Contains(selected) ? selected : urls[0];
        }

        private static string BuildStatus()
        {
            // Measured from when the log store was first used, not from when the server started.
            var uptime = (long)(DateTime.Now - ApiLogStore.StartedAt).TotalSeconds;
            return $"درخواست‌ها: {ApiLogStore.TotalRequests}   |   خطاها: {ApiLogStore.TotalErrors}   |   آپ‌تایم: {uptime}s";
        }

        private void Grid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var entry = Grid.SelectedItem as ApiLogEntry;
            // Rebinding can clear the selection, so there is nothing to show.
            if (entry == null) return;
            _selectedId = entry.id;
            Detail.Text = BuildDetail(entry);
        }

        private static string BuildDetail(ApiLogEntry e)
        {
            var sb = new System.Text.StringBuilder();
            sb.AppendLine($"#{e.id}   {e.method} {e.path}{e.query}");
            sb.AppendLine($"زمان: {e.time:yyyy-MM-dd HH:mm:ss}");
            sb.AppendLine($"وضعیت: {e.status_code} {e.response_summary}   |   مدت: {e.duration_ms}ms");
            sb.AppendLine($"کاربر: {e.user_id}   |   IP: {e.ip}");
            sb.AppendLine();
            if (!string.IsNullOrEmpty(e.request_body))
            {
                sb.AppendLine("── بدنه‌ی درخواست ──");
                sb.AppendLine(e.request_body);
                sb.AppendLine();
            }
            if (!string.IsNullOrEmpty(e.error))
            {
                sb.AppendLine("── خطا ──");
                sb.AppendLine(e.error);
            }
            return sb.ToString();
        }

        private void Refresh_Click(object sender, RoutedEventArgs e) => LoadData();

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            ApiLogStore.Clear();
            LoadData();
        }

        private void Logging_Toggle(object sender, RoutedEventArgs e)
        {
            ApiLogStore.Enabled = LoggingEnabled.IsChecked == true;
        }
    }
}
