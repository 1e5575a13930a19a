/*
 * Hosts estate views as tabs in one shared window that is created on demand and reused. The static
 * instance points at the open window; AddTab and clearTabs build and maximize a new one when it is
 * null, and the Closing handler resets it so the next call starts fresh. Tabs is an
 * ObservableCollection bound through the window's own DataContext, so adding or removing items
 * updates the tab control directly.
 */
using DalraVan.Modules.Estate.Model.Estate;
using HandyControl.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.Estate.Views
{
    /// <summary>
    /// Interaction logic for EstateViewWindow.xaml
    /// </summary>
    public partial class EstateViewWindow
    {
        /// <summary>
        /// The window currently shown, or null after it closes; every static helper goes through
        /// this field.
        /// </summary>
        public static EstateViewWindow instance;
        public ObservableCollection<TabViewModel> Tabs { get; set; } = new ObservableCollection<TabViewModel>();
        public EstateViewWindow()
        {
            InitializeComponent();
            // Binding to itself lets the XAML reach Tabs and CloseTabCommand without a separate
            // view model.
            DataContext = this;
            instance = this;
            CloseTabCommand = new RelayCommand<TabViewModel>(CloseTab);
            // Resetting the static field on close keeps AddTab and clearTabs from using a window
            // that has already been closed.
            Closing += MainWindow_Closing;
        }
        public void setImageBg(string path)
        {
        }
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            instance = null;
        }
        public RelayCommand<TabViewModel> CloseTabCommand { get; }

        private void CloseTab(TabViewModel tab)
        {
            Tabs.Remove(tab);
        }

        public static void close()
        {
            if (instance == null) return;
            instance.Close();
        }

        /// <summary>
        /// Opens a maximized window if none exists, so a caller always ends with an empty, visible
        /// window.
        /// </summary>
        public static void clearTabs()
        {
            if (instance == null)
            {
                instance = new EstateViewWindow();
                instance.WindowState = WindowState.Maximized;
                instance.Show();
            }
            // Removes from a copy, because removing from an ObservableCollection while enumerating
            // it throws.
            List<TabViewModel> tabs = instance.Tabs.ToList();
            foreach (TabViewModel tab in tabs)
            {
                instance.Tabs.Remove(tab);
            }
        }

        /// <summary>
        /// Wraps a new EstateView in a Frame with navigation controls hidden, titles the tab with
        /// the model's code_id, then adds, selects and brings the window forward.
        /// </summary>
        public static void AddTab(EstateModel model)
        {
            EstateView view = new EstateView(model);
            TabViewModel tab = new TabViewModel
            {
                Header = model.code_id,
                Content = new Frame { Content = view, NavigationUIVisibility =  System.Windows.Navigation.NavigationUIVisibility.Hidden}
            };

            if (instance == null)
            {
                instance = new EstateViewWindow();
                instance.WindowState = WindowState.Maximized;
                instance.Show();
            }

            instance.Tabs.Add(tab);
            // Selecting the new tab makes the estate just added the visible one.
            instance.DynamicTabControl.SelectedItem = tab;
            instance.Activate();
            instance.Focus();
        }

    }

}
