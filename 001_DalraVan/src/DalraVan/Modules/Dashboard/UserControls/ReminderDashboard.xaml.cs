/*
 * On each Loaded, loads up to 50 of the logged-in user's reminders with status true, ordered by
 * end_date ascending, on a worker thread.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Reminder.Model;

namespace DalraVan.Modules.Dashboard.UserControls
{
    /// <summary>
    /// The dashboard's list of the user's active reminders, nearest end date first.
    /// </summary>
    public partial class ReminderDashboard : UserControl
    {
        public ReminderDashboard()
        {
            InitializeComponent();
            Loaded += (s, e) => Task.Run(() =>
            {
                var items = new ReminderModel().disableCacheConnection().Query()
                    .Where("user_id", global::Modules.Login.Auth.userId).Where("status", true)
                    .OrderBy("end_date").Limit(50).Get<ReminderModel>().ToList();
                // list_reminder belongs to the UI thread, so the result is assigned through
                // CoreHelper.ui rather than from the task.
                CoreHelper.ui(() => list_reminder.ItemsSource = items);
            });
        }
    }
}
