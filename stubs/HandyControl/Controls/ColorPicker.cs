// Stand-in for the unserved HandyControl library: only the members DalraVan calls.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using HandyControl.Data;
using HandyControl.Properties.Langs;

namespace HandyControl.Controls
{
    /// <summary>A palette of colour swatches (filled into PART_Swatches), a hex box (PART_Hex) and a
    /// confirm button (PART_Confirm). SelectedColorChanged fires when SelectedBrush changes,
    /// Confirmed when the button is pressed.</summary>
    public class ColorPicker : Control
    {
        /// <summary>
        /// In this stub a colour can be chosen only from these fixed swatches or the hex box;
        /// HandyControl's ColorPicker also has a colour area and sliders for hue and opacity.
        /// </summary>
        private static readonly string[] Palette =
        {
            "#FFFFFF", "#C0C0C0", "#808080", "#404040", "#000000", "#F44336", "#E91E63", "#9C27B0",
            "#673AB7", "#3F51B5", "#2196F3", "#03A9F4", "#00BCD4", "#009688", "#4CAF50", "#8BC34A",
            "#CDDC39", "#FFEB3B", "#FFC107", "#FF9800", "#FF5722", "#795548", "#607D8B", "#B71C1C"
        };

        private System.Windows.Controls.TextBox hexBox;
        private ButtonBase confirmButton;

        static ColorPicker()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorPicker), new FrameworkPropertyMetadata(typeof(ColorPicker)));
        }

        public static readonly DependencyProperty SelectedBrushProperty = DependencyProperty.Register(
            nameof(SelectedBrush), typeof(SolidColorBrush), typeof(ColorPicker),
            new PropertyMetadata(Brushes.White, (d, e) => ((ColorPicker)d).OnSelectedBrushChanged()));

        public SolidColorBrush SelectedBrush
        {
            get => (SolidColorBrush)GetValue(SelectedBrushProperty);
            set => SetValue(SelectedBrushProperty, value);
        }

        public event EventHandler<FunctionEventArgs<Color>> SelectedColorChanged;

        public event EventHandler<FunctionEventArgs<Color>> Confirmed;

        public override void OnApplyTemplate()
        {
            if (hexBox != null) hexBox.KeyDown -= hexBox_KeyDown;
            if (confirmButton != null) confirmButton.Click -= confirmButton_Click;
            base.OnApplyTemplate();
            hexBox = GetTemplateChild("PART_Hex") as System.Windows.Controls.TextBox;
            confirmButton = GetTemplateChild("PART_Confirm") as ButtonBase;
            if (GetTemplateChild("PART_Swatches") is Panel swatches)
            {
                swatches.Children.Clear();
                foreach (var hex in Palette)
                {
                    var brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(hex));
                    var swatch = new Button { Background = brush, Width = 20, Height = 20, Margin = new Thickness(2), ToolTip = hex };
                    swatch.Click += (s, e) => SelectedBrush = brush;
                    swatches.Children.Add(swatch);
                }
            }
            if (hexBox != null) hexBox.KeyDown += hexBox_KeyDown;
            if (confirmButton != null)
            {
                // This stub has only a confirm button, while HandyControl's picker also has a
                // cancel button that raises its Canceled event.
                confirmButton.Content = Lang.Confirm;
                confirmButton.Click += confirmButton_Click;
            }
            if (hexBox != null) hexBox.Text = SelectedBrush.Color.ToString();
        }

        /// <summary>Enter in the hex box takes a colour such as #FF8800 or a colour name.</summary>
        private void hexBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter) return;
            try
            {
                SelectedBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(hexBox.Text.Trim()));
            }
            catch (Exception ex) when (ex is FormatException || ex is NotSupportedException)
            {
                hexBox.Text = SelectedBrush.Color.ToString();
            }
        }

        private void confirmButton_Click(object sender, RoutedEventArgs e)
        {
            Confirmed?.Invoke(this, new FunctionEventArgs<Color>(SelectedBrush.Color));
        }

        private void OnSelectedBrushChanged()
        {
            if (hexBox != null) hexBox.Text = SelectedBrush.Color.ToString();
            SelectedColorChanged?.Invoke(this, new FunctionEventArgs<Color>(SelectedBrush.Color));
        }
    }
}
