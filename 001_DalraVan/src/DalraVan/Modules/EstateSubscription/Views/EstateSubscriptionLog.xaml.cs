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
        }
        void closeWin(object sender, EventArgs e)
        {
            // Clears the dashboard's reference when closed so a new log window can be opened
            // later.
            Router.getWindow().TopFrameDashboard.subscriptionLog = null;
        }
    }
}
