// Stand-in for the unserved HandyControl library: only the members DalraVan calls.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using HandyControl.Data;

namespace HandyControl.Controls
{
    /// <summary>Previous/next page buttons (PART_Prev, PART_Next) around "PageIndex / MaxPageCount";
    /// raises PageUpdated with the new 1-based page when the user changes it.</summary>
    public class Pagination : Control
    {
        private ButtonBase prevButton, nextButton;

        static Pagination()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Pagination), new FrameworkPropertyMetadata(typeof(Pagination)));
        }

        public static readonly DependencyProperty MaxPageCountProperty = DependencyProperty.Register(
            nameof(MaxPageCount), typeof(int), typeof(Pagination),
            new PropertyMetadata(1, (d, e) => d.CoerceValue(PageIndexProperty)));

        public int MaxPageCount
        {
            get => (int)GetValue(MaxPageCountProperty);
            set => SetValue(MaxPageCountProperty, value);
        }

        public static readonly DependencyProperty PageIndexProperty = DependencyProperty.Register(
            nameof(PageIndex), typeof(int), typeof(Pagination),
            new PropertyMetadata(1, null, (d, v) => Math.Max(1, Math.Min(Math.Max(1, ((Pagination)d).MaxPageCount), (int)v))));

        public int PageIndex
        {
            get => (int)GetValue(PageIndexProperty);
            set => SetValue(PageIndexProperty, value);
        }

        /// <summary>
        /// PageUpdated is a plain CLR event in this stub, raised only by the prev/next clicks
        /// through GoTo; in HandyControl it is a bubbling routed event, so handlers set on ancestor
        /// elements receive it only there.
        /// </summary>
        public event EventHandler<FunctionEventArgs<int>> PageUpdated;

        public override void OnApplyTemplate()
        {
            if (prevButton != null) prevButton.Click -= prevButton_Click;
            if (nextButton != null) nextButton.Click -= nextButton_Click;
            base.OnApplyTemplate();
            prevButton = GetTemplateChild("PART_Prev") as ButtonBase;
            nextButton = GetTemplateChild("PART_Next") as ButtonBase;
            if (prevButton != null) prevButton.Click += prevButton_Click;
            if (nextButton != null) nextButton.Click += nextButton_Click;
        }

        private void prevButton_Click(object sender, RoutedEventArgs e) => GoTo(PageIndex - 1);

        private void nextButton_Click(object sender, RoutedEventArgs e) => GoTo(PageIndex + 1);

        private void GoTo(int page)
        {
            var old = PageIndex;
            PageIndex = page;
            if (PageIndex != old) PageUpdated?.Invoke(this, new FunctionEventArgs<int>(PageIndex));
        }
    }
}
