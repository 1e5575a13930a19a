// IconPark's Icon control: the kind and stroke options that IconExtension sets.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IconPark.Xaml
{
    /// <summary>
    /// A Control that only stores the icon kind and stroke settings as dependency properties; the
    /// class has no drawing code of its own.
    /// </summary>
    public class Icon : Control
    {
        /// <summary>
        /// Kind starts at None, which is the only value IconKind has.
        /// </summary>
        public static readonly DependencyProperty KindProperty = register(nameof(Kind), typeof(IconKind), IconKind.None);
        public static readonly DependencyProperty StrokeThicknessProperty = register(nameof(StrokeThickness), typeof(double), 4.0);
        public static readonly DependencyProperty StrokeLineJoinProperty = register(nameof(StrokeLineJoin), typeof(PenLineJoin), PenLineJoin.Round);
        public static readonly DependencyProperty StrokeLineCapProperty = register(nameof(StrokeLineCap), typeof(PenLineCap), PenLineCap.Round);

        /// <summary>
        /// Every property is registered with AffectsRender, so changing any of them makes WPF
        /// render the control again.
        /// </summary>
        static DependencyProperty register(string name, Type type, object value) =>
            DependencyProperty.Register(name, type, typeof(Icon), new FrameworkPropertyMetadata(value, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Bindings, styles and XAML set these properties through SetValue on the dependency
        /// property and skip the CLR setters, so logic placed in a setter would not run for them.
        /// </summary>
        public IconKind Kind { get => (IconKind)GetValue(KindProperty); set => SetValue(KindProperty, value); }
        public double StrokeThickness { get => (double)GetValue(StrokeThicknessProperty); set => SetValue(StrokeThicknessProperty, value); }
        public PenLineJoin StrokeLineJoin { get => (PenLineJoin)GetValue(StrokeLineJoinProperty); set => SetValue(StrokeLineJoinProperty, value); }
        public PenLineCap StrokeLineCap { get => (PenLineCap)GetValue(StrokeLineCapProperty); set => SetValue(StrokeLineCapProperty, value); }
    }
}
