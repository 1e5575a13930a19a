/*
 * Builds a per-user activity report. For each user, it counts the estates, rents, sales and
 * customer communications whose user_id matches, collects these counts into
 * EmployeePerformanceViewModel rows and binds them to the grid. The constructor starts this work
 * as a background task, and only the final grid assignment goes to the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.CustomerCommunication.Model;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.Estate.Model.Rent;
using DalraVan.Modules.Estate.Model.Sale;
using DalraVan.Modules.Login.Model;
using SqlKata.Execution;

namespace DalraVan.Modules.Login.Views.User
{
    /// <summary>
    /// Interaction logic for UserReport.xaml
    /// </summary>
    public partial class UserReport : Page
    {
        public UserReport()
        {
            InitializeComponent();
            CoreHelper.taskRun(() => this.GetPerformanceReport());
        }

        public void GetPerformanceReport()
        {
            var users = new UserModel().Query().Get<UserModel>();
            var reportList = new List<EmployeePerformanceViewModel>();


            // Each user triggers four separate count queries, so a report on 10 users issues 40
            // counts plus the first query that loads the users.
            foreach (var user in users)
            {
                var report = new EmployeePerformanceViewModel
                {
                    id = user.id,
                    EmployeeName = user.full_name,

                    TotalEstates = new EstateModel().Query().Where("user_id", user.id).Count<int>(),
                    TotalRents = new RentModel().Query().Where("user_id", user.id).Count<int>(),
                    TotalSales = new SaleModel().Query().Where("user_id", user.id).Count<int>(),
                    TotalCommunications = new CustomerCommunicationModel().Query().Where("user_id", user.id).Count<int>(),
                };

                reportList.Add(report);
            }

            // Setting ItemsSource touches a WPF control, so it is dispatched through CoreHelper.ui
            // instead of being set from the background task.
            CoreHelper.ui(() => this.itemsGrid.ItemsSource = reportList);
          


        }

    }

    /// <summary>
    /// One grid row per user, with the user's id and name and the count of each record type.
    /// </summary>
    public class EmployeePerformanceViewModel
    {
        public int id { get; set; }
        public string EmployeeName { get; set; }
        public int TotalEstates { get; set; }
        public int TotalRents { get; set; }
        public int TotalSales { get; set; }
        public int TotalCommunications { get; set; }
        public decimal TotalRevenue { get; set; }
    }
}
