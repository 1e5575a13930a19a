/*
 * Hosts a HandyControl colour picker inside a user control and exposes the chosen colour as a
 * bindable Value. The picker's confirm and live-change events write the colour into Value and
 * repaint FilterButton. OnValueChanged also repaints FilterButton whenever Value changes,
 * including when it is changed through a binding.
 */
using HandyControl.Data;
using HandyControl.Tools.Extension;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DalraVan.Modules.HandyCenter.Controls
{
    public partial class ColorPicker : UserControl
    {
        /// <summary>
        /// Defaults to Transparent and binds two-way by default, so a plain binding in XAML also
        /// pushes picks back to the source.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(Color), typeof(ColorPicker), new FrameworkPropertyMetadata(Colors.Transparent, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public Color Value
        {
            get => (Color)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public ColorPicker()
        {
            InitializeComponent();
        }
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = (ColorPicker)d;
            var value = (Color)e.NewValue;
            // Runs for every change, including ones set from outside, so the button always shows
            // the current Value.
            ctl.FilterButton.Background = new SolidColorBrush(value);
        }

        /// <summary>
        /// Runs when the picker confirms a colour. Setting Value already repaints the button, and
        /// the next line then uses the picker's own brush; unchecking FilterButton ends the pick.
        /// </summary>
        private void btn_submit(object sender, FunctionEventArgs<Color> e)
        {
            var colorPicker = sender as HandyControl.Controls.ColorPicker;
            Value = colorPicker!.SelectedBrush.Color;
            FilterButton.Background = colorPicker.SelectedBrush;
            FilterButton.IsChecked = false;
        }

        /// <summary>
        /// Live preview while the user picks: it updates Value and the button but leaves
        /// FilterButton checked.
        /// </summary>
        private void change_color(object sender, FunctionEventArgs<Color> e)
        {
            var colorPicker = sender as HandyControl.Controls.ColorPicker;
            Value = colorPicker!.SelectedBrush.Color;
            FilterButton.Background = colorPicker.SelectedBrush;
        }
    }
}
