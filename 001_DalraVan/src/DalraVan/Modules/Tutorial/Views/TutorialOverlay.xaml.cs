/*
 * Code-behind for a tutorial card that shows a step's title, text, counter and progress. Its prev,
 * next and close buttons only raise events for the owner to handle. setStep fills the card, and
 * focusSelf takes keyboard focus. pointAtNext moves the system cursor onto the next button through
 * user32, unless the window is inactive or the cursor is already over the card.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DalraVan.Modules.Tutorial.Model;

namespace DalraVan.Modules.Tutorial.Views
{
    public partial class TutorialOverlay : UserControl
    {
        /// <summary>
        /// Step counts above this switch the progress display from one dot per step to a continuous
        /// bar.
        /// </summary>
        private const int barLimit = 12;
        private static readonly Brush activeBrush = new SolidColorBrush(Color.FromRgb(0x38, 0x6C, 0xBF));
        private static readonly Brush inactiveBrush = new SolidColorBrush(Color.FromRgb(0xE2, 0xE2, 0xE2));

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool SetCursorPos(int x, int y);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool GetCursorPos(out NativePoint point);

        /// <summary>
        /// Matches the Win32 POINT layout that GetCursorPos fills: two 32-bit integers in screen
        /// pixels.
        /// </summary>
        private struct NativePoint
        {
            public int x;
            public int y;
        }

        public event Action prevClick;
        public event Action nextClick;
        public event Action closeClick;

        public TutorialOverlay()
        {
            InitializeComponent();
        }

        public void setStep(TutorialStep step, int index, int total)
        {
            label_title.Text = step.title;
            label_text.Text = step.text;
            // The counter is one-based, so index 0 of 5 shows 1 and 5, with the digits converted
            // by toFa.
            label_counter.Text = "گام " + toFa(index + 1) + " از " + toFa(total);
            setProgress(index, total);
            btn_prev.IsEnabled = index > 0;
            // The last step gets its own label on the next button.
            btn_next.Content = index == total - 1 ? "پایان" : "بعدی ›";
        }

        private void setProgress(int index, int total)
        {
            if (total > barLimit)
            {
                // Dense content gets a continuous bar
                progress_items.ItemsSource = null;
                progress_items.Visibility = Visibility.Collapsed;
                progress_line.Visibility = Visibility.Visible;
                // Example: index 4 of 20 gives 5 star units done and 15 remaining, which fills a
                // quarter of the bar.
                int done = index + 1;
                progress_done.Width = new GridLength(done, GridUnitType.Star);
                progress_rest.Width = new GridLength(Math.Max(0, total - done), GridUnitType.Star);
                return;
            }

            // Small content keeps individual dots
            progress_line.Visibility = Visibility.Collapsed;
            progress_items.Visibility = Visibility.Visible;
            var brushes = new List<Brush>();
            for (int i = 0; i < total; i++)
            {
                // Every dot up to and including the current index is active; index 2 of 5 gives
                // three active dots and two inactive ones.
                brushes.Add(i <= index ? activeBrush : inactiveBrush);
            }

            progress_items.ItemsSource = brushes;
        }

        // Moves the cursor onto the next button
        public void pointAtNext(Window window = null)
        {
            try
            {
                // Nothing to point at while the button is hidden or not laid out
                if (!btn_next.IsVisible || btn_next.ActualWidth <= 0) return;

                if (window == null)
                {
                    // Falls back to the application's main window when the card has no window of
                    // its own.
                    window = Window.GetWindow(this) ?? Application.Current.MainWindow;
                }

                // Leaves the cursor alone while the window is inactive
                if (window != null && !window.IsActive) return;
                // PointToScreen throws when the button has no presentation source, so this returns
                // before calling it.
                if (PresentationSource.FromVisual(btn_next) == null) return;

                // Center of the button
                var center = new Point(btn_next.ActualWidth / 2, btn_next.ActualHeight / 2);
                // PointToScreen gives screen pixels, which is what SetCursorPos expects; the int
                // cast drops fractions.
                var screen = btn_next.PointToScreen(center);

                // Leaves the cursor alone while it is already over the card
                if (isCursorOverCard()) return;

                SetCursorPos((int)screen.X, (int)screen.Y);
            }
            catch
            {
                // Pointing is best effort
            }
        }

        private bool isCursorOverCard()
        {
            try
            {
                // A failed native call counts as not over the card, so pointing goes ahead.
                if (!GetCursorPos(out var point)) return false;

                var topLeft = PointToScreen(new Point(0, 0));
                var bottomRight = PointToScreen(new Point(ActualWidth, ActualHeight));
                // Rect built from two points normalizes them, so the bounds hold even if a
                // transform swaps the corners. Any exception also counts as not over the card.
                var card = new Rect(topLeft, bottomRight);
                return card.Contains(new Point(point.x, point.y));
            }
            catch
            {
                return false;
            }
        }

        // Keeps keyboard input away from the underlying UI during a guide
        public void focusSelf()
        {
            // Making the control focusable lets Focus succeed when the next button cannot take
            // focus.
            Focusable = true;
            if (btn_next.IsEnabled && btn_next.IsVisible) btn_next.Focus();
            else Focus();
        }

        private static string toFa(int value)
        {
            // Each ASCII digit is replaced by the array entry at its value, so 12 becomes entries
            // 1 and 2. Other characters, such as a minus sign, pass through unchanged.
            char[] digits = { '۰', '۱', '۲', '۳', '۴', '۵', '۶', '۷', '۸', '۹' };
            string result = "";
            foreach (char c in value.ToString())
            {
                result += c >= '0' && c <= '9' ? digits[c - '0'] : c;
            }
            return result;
        }

        /// <summary>
        /// These handlers only raise events; the owner decides what prev, next and close do.
        /// </summary>
        private void prev_click(object sender, RoutedEventArgs e) => prevClick?.Invoke();
        private void next_click(object sender, RoutedEventArgs e) => nextClick?.Invoke();
        private void close_click(object sender, RoutedEventArgs e) => closeClick?.Invoke();
    }
}
