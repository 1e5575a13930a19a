/*
 * Holds the main window and the current page and drives navigation in the window's frame.
 * setWindow must run before any other member, since they all reach the frame through Instance. On
 * each navigation, setEventFrame resets settings and permission state, rewires the back and help
 * buttons found in the frame's template, and sets the help button's label and visibility from the
 * current page. Navigate also stops any running tutorial and queues the new page's auto-start, and
 * it can clear the history once the new page has loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Permission.Classes;
using DalraVan.Modules.Setting.Model;
using DalraVan.Modules.Tutorial.Classes;

namespace DalraVan.Modules.Core
{
    public static class Router
    {
        public static MainWindow Instance { get; private set; }
        
        /// <summary>
        /// Navigate sets this before setEventFrame runs, because the help button's state is decided
        /// from it.
        /// </summary>
        public static Page currentPage { get; set; }
        
        public static void setWindow(MainWindow win)
        {
            Instance = win;
            setImageBg(SettingLocalModel.get("Setting_bg"));

            setEventFrame();

        }

        /// <summary>
        /// Runs on every setEventFrame call, so on setWindow and on each navigation.
        /// </summary>
        public static void eventWin()
        {

            SettingModel.reset();
            PermissionHelper.reset();

        }



        public static void setEventFrame()
        {
            eventWin();
            Button btnBack = Instance.mainFrame.Template.FindName("btn_back", Instance.mainFrame) as Button;
            Button btn_help = Instance.mainFrame.Template.FindName("btn_help", Instance.mainFrame) as Button;
            if (btnBack != null)
            {
                 // Detaching before attaching means repeated calls leave exactly one handler
                 // instead of stacking them.
                 btnBack.Click -= BtnBack_Click;
                btnBack.Click += BtnBack_Click;
            }

            if (btn_help != null)
            {
                // Hidden by default. It is shown for pages that have tutorial steps, or for pages
                // implementing InterfaceHelpUrl with a non-null helpUrl.
                btn_help.Visibility = Visibility.Collapsed;
                btn_help.Click -= BtnHelp_Click;
                btn_help.Click += BtnHelp_Click;

                if(TutorialManager.hasSteps(currentPage))
                {
                    btn_help.Content = "آموزش این صفحه";
                    btn_help.Visibility = Visibility.Visible;
                }
                else
                {
                    btn_help.Content = "راهنما";
                    if (currentPage is InterfaceHelpUrl pageHelp && pageHelp.helpUrl != null)
                    {
                        btn_help.Visibility = Visibility.Visible;

                    }
                }
            }


        }

        /// <summary>
        /// Loads the background picture at a base-folder-relative path into the brush in the frame
        /// template. A null path or a missing brush does nothing, and any load error is swallowed,
        /// leaving the old background in place.
        /// </summary>
        public static void setImageBg(String path)
        {
            try
            {


                ImageBrush mainFrameBg = Instance.mainFrame.Template.FindName("mainFrameBg", Instance.mainFrame) as ImageBrush;
                if (mainFrameBg != null && path != null)
                {
                    // Read whole and past WPF's image cache, so the file is not kept locked and a
                    // new picture under the same name is shown.
                    var image = new BitmapImage();
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    image.UriSource = new Uri(Core.FileSystem.path(path));
                    image.EndInit();
                    mainFrameBg.ImageSource = image;
                }
            }
            catch(Exception ex)
            {
            }
        }

        public static MainWindow getWindow()
        {
            return Instance;
        }

        /// <summary>
        /// Returns the result of Frame.Navigate. MaxHeight keeps the page 20 units shorter than the
        /// frame's current height.
        /// </summary>
        public static bool Navigate(Page page, Boolean clear_history = false)
        {
            currentPage = page;
            if(clear_history)
            {
                // The journal holds the previous page only once navigation completes, so clear it then.
                LoadCompletedEventHandler clearHandler = null;
                // The handler removes itself, so the history is cleared once, for this navigation
                // only.
                clearHandler = (s, e) =>
                {
                    Instance.mainFrame.LoadCompleted -= clearHandler;
                    ClearHistory();
                };
                Instance.mainFrame.LoadCompleted += clearHandler;
            }

            var nav = Instance.mainFrame.Navigate(page);
            page. MaxHeight = Instance.mainFrame.ActualHeight-20;
            setEventFrame();

            TutorialManager.stop();
            TutorialManager.closePicker();

            // Queued at ContextIdle so the tutorial starts only after the new page has been laid
            // out and rendered.
            Instance.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() => TutorialManager.autoStart(page)));


            return nav;
        }

        

        /// <summary>
        /// Starts the page's tutorial when it has steps, and otherwise opens a fixed help link.
        /// </summary>
        static void BtnHelp_Click(object sender, RoutedEventArgs e)
        {

            if (TutorialManager.hasSteps(currentPage))
            {
                TutorialManager.start(currentPage);
            }
            else
            CoreHelper.openLink("https://help.example/video");
        }

        private static void BtnBack_Click(object sender, RoutedEventArgs e)
        {
            GoBack();
        }


        /// <summary>
        /// Does nothing when the journal has no back entry.
        /// </summary>
        public static void GoBack()
        {
            if (Instance.mainFrame.CanGoBack)
            {
                Instance.mainFrame.GoBack();
            }
        }
        /// <summary>
        /// Removes back entries until none remain. On an exception it returns, because CanGoBack
        /// would otherwise stay true and the loop would never end.
        /// </summary>
        public static void ClearHistory() {

            // Clear out each item in the journal.
            while (Instance.mainFrame.CanGoBack)
            {
                try
                {
                    Instance.mainFrame.RemoveBackEntry();
                }
                catch (Exception ex)
                {
                    return;
                }
            }

        
        }
    }
}
