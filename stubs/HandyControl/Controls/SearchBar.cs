// Stand-in for the unserved HandyControl library: only the members DalraVan calls.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using HandyControl.Data;

namespace HandyControl.Controls
{
    /// <summary>A text box that raises SearchStarted with its text on Enter, on its search button,
    /// and on every change when IsRealTime.</summary>
    public class SearchBar : System.Windows.Controls.TextBox
    {
        private ButtonBase searchButton;

        static SearchBar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SearchBar), new FrameworkPropertyMetadata(typeof(SearchBar)));
        }

        public static readonly DependencyProperty IsRealTimeProperty = DependencyProperty.Register(
            nameof(IsRealTime), typeof(bool), typeof(SearchBar), new PropertyMetadata(false));

        public bool IsRealTime
        {
            get => (bool)GetValue(IsRealTimeProperty);
            set => SetValue(IsRealTimeProperty, value);
        }

        /// <summary>
        /// SearchStarted is a plain CLR event in this stub; in HandyControl it is a bubbling routed
        /// event, so handlers set on ancestor elements receive it only there.
        /// </summary>
        public event EventHandler<FunctionEventArgs<string>> SearchStarted;

        public override void OnApplyTemplate()
        {
            if (searchButton != null) searchButton.Click -= searchButton_Click;
            base.OnApplyTemplate();
            searchButton = GetTemplateChild("PART_SearchButton") as ButtonBase;
            if (searchButton != null) searchButton.Click += searchButton_Click;
        }

        private void searchButton_Click(object sender, RoutedEventArgs e) => OnSearchStarted();

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.Enter) OnSearchStarted();
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (IsRealTime) OnSearchStarted();
        }

        private void OnSearchStarted()
        {
            SearchStarted?.Invoke(this, new FunctionEventArgs<string>(Text));
        }
    }
}
