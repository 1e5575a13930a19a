// Stand-in for the unserved HandyControl library: only the members DalraVan calls.
using System;
using System.Windows;
using System.Windows.Controls;

namespace HandyControl.Controls
{
    /// <summary>Stacks its children in Orientation with Spacing between neighbours.</summary>
    public class UniformSpacingPanel : Panel
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            nameof(Orientation), typeof(Orientation), typeof(UniformSpacingPanel),
            new FrameworkPropertyMetadata(Orientation.Horizontal, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public Orientation Orientation
        {
            get => (Orientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        public static readonly DependencyProperty SpacingProperty = DependencyProperty.Register(
            nameof(Spacing), typeof(double), typeof(UniformSpacingPanel),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public double Spacing
        {
            get => (double)GetValue(SpacingProperty);
            set => SetValue(SpacingProperty, value);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var horizontal = Orientation == Orientation.Horizontal;
            var childSize = horizontal ? new Size(double.PositiveInfinity, availableSize.Height) : new Size(availableSize.Width, double.PositiveInfinity);
            double along = 0, across = 0;
            var shown = 0;
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(childSize);
                if (child.Visibility == Visibility.Collapsed) continue;
                along += (shown++ > 0 ? Spacing : 0) + (horizontal ? child.DesiredSize.Width : child.DesiredSize.Height);
                across = Math.Max(across, horizontal ? child.DesiredSize.Height : child.DesiredSize.Width);
            }
            return horizontal ? new Size(along, across) : new Size(across, along);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var horizontal = Orientation == Orientation.Horizontal;
            double offset = 0;
            foreach (UIElement child in InternalChildren)
            {
                if (child.Visibility == Visibility.Collapsed) continue;
                if (horizontal)
                {
                    child.Arrange(new Rect(offset, 0, child.DesiredSize.Width, finalSize.Height));
                    offset += child.DesiredSize.Width + Spacing;
                }
                else
                {
                    child.Arrange(new Rect(0, offset, finalSize.Width, child.DesiredSize.Height));
                    offset += child.DesiredSize.Height + Spacing;
                }
            }
            return finalSize;
        }
    }

    /// <summary>A turning arc shown while something loads (the look is in the theme).</summary>
    public class LoadingCircle : Control
    {
        /// <summary>
        /// This stub declares no properties and no animation code, so any turning comes only from
        /// its theme style; HandyControl's LoadingCircle has settings such as IsRunning and
        /// DotCount and builds its dots in code.
        /// </summary>
        static LoadingCircle()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LoadingCircle), new FrameworkPropertyMetadata(typeof(LoadingCircle)));
        }
    }
}
