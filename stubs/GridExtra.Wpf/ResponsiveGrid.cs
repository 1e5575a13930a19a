// Stand-in for the unserved GridExtra.Wpf library: only the members DalraVan calls (ResponsiveGrid with XS and SM).
using System;
using System.Windows;
using System.Windows.Controls;

namespace SourceChord.GridExtra
{
    /// <summary>
    /// Lays its children out on 12 columns, left to right in rows, each child spanning XS columns,
    /// or SM columns when the grid is at least 768 wide and SM is set; a child that does not fit
    /// in the rest of the row starts the next one. Collapsed children take no room.
    /// </summary>
    public class ResponsiveGrid : Grid
    {
        const int Columns = 12;
        const double SmallWidth = 768;

        public static readonly DependencyProperty XSProperty = DependencyProperty.RegisterAttached(
            "XS", typeof(int), typeof(ResponsiveGrid), new FrameworkPropertyMetadata(Columns, FrameworkPropertyMetadataOptions.AffectsParentMeasure));

        public static readonly DependencyProperty SMProperty = DependencyProperty.RegisterAttached(
            "SM", typeof(int), typeof(ResponsiveGrid), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsParentMeasure));

        public static int GetXS(DependencyObject obj) => (int)obj.GetValue(XSProperty);

        public static void SetXS(DependencyObject obj, int value) => obj.SetValue(XSProperty, value);

        public static int GetSM(DependencyObject obj) => (int)obj.GetValue(SMProperty);

        public static void SetSM(DependencyObject obj, int value) => obj.SetValue(SMProperty, value);

        /// <summary>Columns the child takes at this width; none when it is collapsed.</summary>
        int span(UIElement child, double width)
        {
            if (child.Visibility == Visibility.Collapsed) return 0;
            int value = width >= SmallWidth && GetSM(child) > 0 ? GetSM(child) : GetXS(child);
            return Math.Max(1, Math.Min(Columns, value));
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // With no width to share (e.g. inside a horizontal StackPanel), one column is as wide
            // as the widest child needs per column it spans.
            double unit = constraint.Width / Columns;
            if (double.IsInfinity(constraint.Width))
            {
                unit = 0;
                foreach (UIElement child in InternalChildren)
                {
                    child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    unit = Math.Max(unit, child.DesiredSize.Width / Math.Max(1, span(child, constraint.Width)));
                }
            }
            return layout(constraint.Width, unit, false);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            layout(arrangeSize.Width, arrangeSize.Width / Columns, true);
            return arrangeSize;
        }

        /// <summary>Measures (or arranges) the children row by row and returns the size taken.</summary>
        Size layout(double width, double unit, bool arrange)
        {
            var children = InternalChildren;
            double top = 0;
            int first = 0;
            while (first < children.Count)
            {
                // One row: the children from first up to the one that no longer fits.
                int column = 0, next = first;
                double height = 0;
                for (; next < children.Count; next++)
                {
                    var child = children[next];
                    int columns = span(child, width);
                    if (column > 0 && column + columns > Columns) break;
                    if (!arrange) child.Measure(new Size(unit * columns, double.PositiveInfinity));
                    height = Math.Max(height, child.DesiredSize.Height);
                    column += columns;
                }
                if (arrange)
                {
                    column = 0;
                    for (int i = first; i < next; i++)
                    {
                        var child = children[i];
                        int columns = span(child, width);
                        child.Arrange(new Rect(unit * column, top, unit * columns, height));
                        column += columns;
                    }
                }
                top += height;
                first = next;
            }
            return new Size(double.IsInfinity(width) ? unit * Columns : width, top);
        }
    }
}
