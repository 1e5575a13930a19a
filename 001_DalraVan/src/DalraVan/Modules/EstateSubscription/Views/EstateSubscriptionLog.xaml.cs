/*
 * Window that appends each divar_crawl_log message to its text box, one per line. On close it
 * stops listening and clears the dashboard's subscriptionLog reference.
 */
using DalraVan.Modules.Core;
using System;
using static DalraVan.Modules.Core.Classes.CoreHelper;

namespace DalraVan.Modules.EstateSubscription.Views
{
    /// <summary>
    /// Interaction logic for EstateSubscriptionLog.xaml
    /// </summary>
    public partial class EstateSubscriptionLog : System.Windows.Window
    {
        public EstateSubscriptionLog()
        {
            InitializeComponent();
            Event.listen<string>("divar_crawl_log", addLog);
        }
        public void addLog(string str)
        {
            ui(() => input_log.AppendText(str + "\n"));
        }
        void closeWin(object sender, EventArgs e)
        {
            Event.unlisten("divar_crawl_log", addLog);
            Router.getWindow().TopFrameDashboard.subscriptionLog = null;
        }
    }
}
