/*
 * Provides a XAML markup extension that turns attribute values into a ready Icon. The XAML parser
 * fills Kind and Size through the constructors or by name, and sets the stroke options by name. It
 * then calls ProvideValue. ProvideValue builds a new Icon on each call and copies over only the
 * options that were given, so any option left unset keeps the Icon's own default.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

namespace IconPark.Xaml
{
    [MarkupExtensionReturnType(typeof(Icon))]
    public class IconExtension : MarkupExtension
    {
        public IconExtension() { }
        public IconExtension(IconKind kind) => Kind = kind;
        public IconExtension(IconKind kind, double size)
        {
            Kind = kind;
            Size = size;
        }

        /// <summary>
        /// ConstructorArgument links each property to a constructor parameter name, so XAML writers
        /// can emit the value positionally.
        /// </summary>
        [ConstructorArgument("kind")]
        public IconKind Kind { set; get; }

        [ConstructorArgument("size")]
        public double? Size { set; get; }

        [ConstructorArgument("strokeThickness")]
        public double? StrokeThickness { set; get; }

        [ConstructorArgument("strokeLineJoin")]
        public PenLineJoin? StrokeLineJoin { set; get; }

        [ConstructorArgument("strokeLineCap")]
        public PenLineCap? StrokeLineCap { set; get; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var icon = new Icon { Kind = Kind };
            // A single Size sets both Height and Width, so the icon is always square: Size=24
            // gives a 24x24 icon.
            if (Size.HasValue)
            {
                icon.Height = Size.Value;
                icon.Width = Size.Value;
            }

            if (StrokeThickness.HasValue)
            {
                icon.StrokeThickness = StrokeThickness.Value;
            }

            if (StrokeLineJoin.HasValue)
            {
                icon.StrokeLineJoin = StrokeLineJoin.Value;
            }

            if (StrokeLineCap.HasValue)
            {
                icon.StrokeLineCap = StrokeLineCap.Value;
            }

            return icon;
        }
    }
}
