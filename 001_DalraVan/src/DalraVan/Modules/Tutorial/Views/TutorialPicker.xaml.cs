/*
 * Lists the given guides. Clicking an item raises selectGuide with the guide whose key matches
 * that button's Tag, and the close button raises closeClick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DalraVan.Modules.Tutorial.Model;

namespace DalraVan.Modules.Tutorial.Views
{
    public partial class TutorialPicker : UserControl
    {
        private readonly List<TutorialGuide> guides;

        public event Action<TutorialGuide> selectGuide;
        public event Action closeClick;

        public TutorialPicker(List<TutorialGuide> guides)
        {
            InitializeComponent();
            this.guides = guides;
            items.ItemsSource = guides;
        }

        private void item_click(object sender, RoutedEventArgs e)
        {
            // The item button's Tag carries the guide key. The first guide with that key wins, and
            // no match raises nothing.
            var key = (string)((Button)sender).Tag;
            var guide = guides.FirstOrDefault(q => q.key == key);
            if (guide != null) selectGuide?.Invoke(guide);
        }

        private void close_click(object sender, RoutedEventArgs e) => closeClick?.Invoke();
    }
}
