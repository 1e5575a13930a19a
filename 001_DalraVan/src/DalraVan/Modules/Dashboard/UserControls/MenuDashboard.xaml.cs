/*
 * Defines the main menu as a list of MenuItemDashboard entries and binds it to list_menu. On a
 * click, the entry's permission is checked before its screen is built. Each entry's open is a
 * factory, so a screen is created only when clicked, and most entries build a new instance each
 * time; Divar search instead comes from getInstance. Pages go through Router.Navigate, and
 * anything else is passed to Dialog.Show.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DalraVan.Modules.Accounting.Views;
using DalraVan.Modules.BackUp.Views;
using DalraVan.Modules.Bank.Views;
using DalraVan.Modules.BankAccount.Views;
using DalraVan.Modules.Check.Views;
using DalraVan.Modules.Core;
using DalraVan.Modules.Dashboard.Views;
using DalraVan.Modules.Estate.Views;
using DalraVan.Modules.Estate.Views.EstateSubscription;
using DalraVan.Modules.Estate.Views.Rent;
using DalraVan.Modules.Estate.Views.Sale;
using DalraVan.Modules.CustomerCommunication.Model;
using DalraVan.Modules.CustomerCommunication.Views;
using DalraVan.Modules.EmailTemplate.Views.Template;
using DalraVan.Modules.EstateSubscription.Views;
using DalraVan.Modules.Reminder.Views;
using DalraVan.Modules.ExcelTransfer.Views;
using DalraVan.Modules.Login.Views.User;
using DalraVan.Modules.Notification.Views;
using DalraVan.Modules.Partner.Views;
using DalraVan.Modules.Password.Views;
using DalraVan.Modules.Permission.Classes;
using DalraVan.Modules.Permission.Views;
using DalraVan.Modules.PeymanKari.Views;
using DalraVan.Modules.PhoneBook.Views;
using DalraVan.Modules.Setting.Views;
using DalraVan.Modules.Teammate.Views;
using DalraVan.Modules.TeammateIncome.Views;
using DalraVan.Modules.TeammatePayment.Views;
using DalraVan.Modules.Zone.Views;
using HandyControl.Controls;

namespace DalraVan.Modules.Dashboard.UserControls
{
    /// <summary>
    /// One menu entry: its label, the permission key that gates it, and the screen it opens.
    /// </summary>
    public class MenuItemDashboard
    {
        /// <summary>
        /// A property, not a field, because WPF binding reads only properties and the menu template
        /// binds to label.
        /// </summary>
        public string label { get; set; }
        /// <summary>
        /// Null means no check at all; of the 34 entries, only the dashboard entry leaves it null.
        /// </summary>
        public string permission;
        /// <summary>
        /// Returns object because entries build both Page instances and other controls, and
        /// btn_menu_click picks how to show each by its runtime type.
        /// </summary>
        public Func<object> open;
    }

    /// <summary>
    /// The main menu: every top-level screen, each opened only when the user's role has its key.
    /// Pages are navigated to; other screens open as dialogs.
    /// </summary>
    public partial class MenuDashboard : UserControl
    {
        /// <summary>
        /// Builds a new list on each call, in menu order. Several entries share one key: "Teammate"
        /// gates four screens, "SmsReport" three, and "Estate", "User" and "EstateSubscription" two
        /// each, so one role grant opens all of them. The filing and ad-monitoring screens each
        /// receive a new, empty CustomerCommunicationModel.
        /// </summary>
        public static List<MenuItemDashboard> items()
        {
            return new List<MenuItemDashboard>
            {
                new() { label = "داشبورد", open = () => new DashboardIndex() },
                new() { label = "ملک ها", permission = "Estate", open = () => new EstateIndex() },
                new() { label = "رهن و اجاره", permission = "EstateRent", open = () => new RentIndex() },
                new() { label = "فروش", permission = "EstateSale", open = () => new SaleIndex() },
                new() { label = "درخواست های مشتریان", permission = "CustomerCommunication", open = () => new CustomerCommunicationIndex() },
                new() { label = "جستجو در دیوار", permission = "DivarSearch", open = () => DivarSearchIndex.getInstance() },
                new() { label = "فایلینگ", permission = "EstateSubscription", open = () => new EstateSubscriptionItems(new CustomerCommunicationModel()) },
                new() { label = "رصد آگهی‌ها", permission = "EstateSubscription", open = () => new EstateSubscriptionIndex(new CustomerCommunicationModel()) },
                new() { label = "محاسبه کمیسیون", permission = "CommissionCalculator", open = () => new CommissionCalculatorForm() },
                new() { label = "محله ها", permission = "Estate", open = () => new ZoneIndex() },
                new() { label = "دفترچه یادداشت", permission = "NoteBook", open = () => new global::Modules.NoteBook.Views.Group.GroupIndex() },
                new() { label = "دفترچه تلفن", permission = "PhoneBook", open = () => new PhoneBookItemIndex() },
                new() { label = "یادآوری ها", permission = "Reminder", open = () => new IndexReminder() },
                new() { label = "حسابداری", permission = "Accounting", open = () => new AccountingIndex() },
                new() { label = "بانک‌ها", permission = "Bank", open = () => new BankIndex() },
                new() { label = "معرفی حساب‌ ها", permission = "BankAccount", open = () => new BankAccountIndex() },
                new() { label = "نمونه قالب ها", permission = "EmailTemplate", open = () => new EmailTemplateIndex() },
                new() { label = "چک‌ها", permission = "Check", open = () => new CheckIndex() },
                new() { label = "کارکنان", permission = "Teammate", open = () => new TeammateIndex() },
                new() { label = "حساب کارکنان", permission = "Teammate", open = () => new TeammateTransactionIndex() },
                new() { label = "درآمد کارکنان", permission = "Teammate", open = () => new TeammateIncomeIndex() },
                new() { label = "پرداخت به کارکنان", permission = "Teammate", open = () => new TeammatePaymentIndex() },
                new() { label = "ثبت شرکاء", permission = "Partner", open = () => new PartnerIndex() },
                new() { label = "پسوردها", permission = "Password", open = () => new PasswordPage() },
                new() { label = "پیمانکاری", permission = "PaymanKari", open = () => new PaymanKariIndex() },
                new() { label = "گزارش اس ام اس", permission = "SmsReport", open = () => new SmsIndex() },
                new() { label = "ارسال گروهی اس ام اس", permission = "SmsReport", open = () => new SmsBulkSend() },
                new() { label = "کمپین های اس ام اس", permission = "SmsReport", open = () => new SmsCampaignIndex() },
                new() { label = "ورود و خروج اکسل", permission = "ExcelTransfer", open = () => new ExcelTransferPage() },
                new() { label = "کاربران", permission = "User", open = () => new UserIndex() },
                new() { label = "نقش ها", permission = "User", open = () => new PermissionIndex() },
                new() { label = "بخش گزارش", permission = "Report", open = () => new UserReport() },
                new() { label = "پشتیبان گیری و بازیابی", permission = "BackUp", open = () => new BackUpPage() },
                new() { label = "تنظیمات", permission = "Setting", open = () => new GlobalSettingForm() },
            };
        }

        public MenuDashboard()
        {
            InitializeComponent();
            // Each generated button gets its MenuItemDashboard as its DataContext, which
            // btn_menu_click depends on to find the clicked entry.
            list_menu.ItemsSource = items();
        }

        private void btn_menu_click(object sender, RoutedEventArgs e)
        {
            var item = (MenuItemDashboard)((Button)sender).DataContext;
            // When canMessage returns true, the click ends here and the screen is never built;
            // entries with no permission skip the check.
            if (item.permission != null && PermissionHelper.canMessage(item.permission)) return;
            // open runs only after the permission check passes, so the constructor of a screen the
            // user may not open never runs.
            var screen = item.open();
            // Page instances replace the current page through the router; everything else, such as
            // a form or a window-like control, is shown as a dialog.
            if (screen is Page page) Router.Navigate(page);
            else Dialog.Show(screen);
        }
    }
}
