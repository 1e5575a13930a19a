// Stand-in for the unserved HandyControl library: only the members DalraVan calls.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using HandyControl.Interactivity;

namespace HandyControl.Controls
{
    /// <summary>Shows content over a host element (in the host's adorner layer) until
    /// ControlCommands.Close is executed from inside it.</summary>
    public class Dialog : System.Windows.Controls.ContentControl
    {
        private static readonly Dictionary<string, FrameworkElement> Hosts = new Dictionary<string, FrameworkElement>();

        private AdornerLayer layer;
        private Adorner adorner;
        private Window window;

        static Dialog()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Dialog), new FrameworkPropertyMetadata(typeof(Dialog)));
        }

        public Dialog()
        {
            CommandBindings.Add(new CommandBinding(ControlCommands.Close, (s, e) => Close(), (s, e) => e.CanExecute = true));
            // Keyboard focus moves into the dialog, away from the page behind it.
            Loaded += (s, e) => MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
        }

        /// <summary>Names an element as the host of the dialogs shown with this token.</summary>
        public static readonly DependencyProperty TokenProperty = DependencyProperty.RegisterAttached(
            "Token", typeof(string), typeof(Dialog), new PropertyMetadata(null, OnTokenChanged));

        public static void SetToken(DependencyObject element, string value) => element.SetValue(TokenProperty, value);

        public static string GetToken(DependencyObject element) => (string)element.GetValue(TokenProperty);

        private static void OnTokenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not FrameworkElement element) return;
            if (e.OldValue is string oldToken && Hosts.TryGetValue(oldToken, out var old) && old == element) Hosts.Remove(oldToken);
            if (e.NewValue is string token && token != "") Hosts[token] = element;
        }

        /// <summary>Shows content over the host registered under token, or over the content of the
        /// active window when there is none (with no window at all, in a window of its own).</summary>
        public static Dialog Show(object content, string token = "")
        {
            var dialog = new Dialog { Content = content };
            var host = token != null && Hosts.TryGetValue(token, out var registered) && registered.IsLoaded ? registered : ActiveWindowContent();
            dialog.layer = host == null ? null : AdornerLayer.GetAdornerLayer(host);
            if (dialog.layer != null)
            {
                dialog.adorner = new DialogAdorner(host, dialog);
                dialog.layer.Add(dialog.adorner);
            }
            else
            {
                dialog.Background = Brushes.Transparent;
                dialog.window = new Window { Content = dialog, SizeToContent = SizeToContent.WidthAndHeight, WindowStartupLocation = WindowStartupLocation.CenterScreen };
                dialog.window.Show();
            }
            return dialog;
        }

        private static FrameworkElement ActiveWindowContent()
        {
            var app = Application.Current;
            if (app == null) return null;
            var active = app.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? app.MainWindow;
            return active?.Content as FrameworkElement;
        }

        /// <summary>Takes the dialog away and lets go of its content.</summary>
        public void Close()
        {
            if (layer != null) layer.Remove(adorner);
            window?.Close();
            layer = null;
            window = null;
            Content = null;
        }

        private sealed class DialogAdorner : Adorner
        {
            private readonly Dialog dialog;

            public DialogAdorner(UIElement host, Dialog dialog) : base(host)
            {
                this.dialog = dialog;
                AddVisualChild(dialog);
            }

            protected override int VisualChildrenCount => 1;

            protected override Visual GetVisualChild(int index) => dialog;

            protected override Size MeasureOverride(Size constraint)
            {
                dialog.Measure(AdornedElement.RenderSize);
                return AdornedElement.RenderSize;
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                dialog.Arrange(new Rect(finalSize));
                return finalSize;
            }
        }
    }
}
