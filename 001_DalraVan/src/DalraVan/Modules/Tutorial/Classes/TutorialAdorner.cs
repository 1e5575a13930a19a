/*
 * Dims the adorned element's area, cuts a rounded hole over a spotlight rectangle, outlines the
 * hole with a ring and places a fixed-width card near it. The dim, ring and card sit on one
 * Canvas, which is the adorner's single visual child. setSpotlight stores a padded rectangle and
 * invalidates layout. The next MeasureOverride then rebuilds the dim geometry, moves the ring and
 * places the card, and ArrangeOverride stretches the canvas over the adorner. A press followed by
 * a release on the dim raises dimClick.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using Path = System.Windows.Shapes.Path;

namespace DalraVan.Modules.Tutorial.Classes
{
    public class TutorialAdorner : Adorner
    {
        /// <summary>
        /// Holds the host canvas as the only visual child, which VisualChildrenCount and
        /// GetVisualChild report.
        /// </summary>
        private readonly VisualCollection children;
        private readonly Canvas host = new Canvas();
        private readonly FrameworkElement overlay;
        private readonly double cardWidth;
        private readonly Path dim = new Path();
        private readonly Border ring = new Border();
        /// <summary>
        /// Separates the card from the spotlight, and as twice padding it also widens the spotlight
        /// so the hole grows by padding on every side.
        /// </summary>
        private const double gap = 12;
        private const double padding = 6;
        private const double corner = 8;
        /// <summary>
        /// Padded spotlight in adorner coordinates; null dims the whole area and centers the card.
        /// </summary>
        private Rect? spotlight;
        /// <summary>
        /// Set by a press on the dim, so a release raises dimClick only after this flag was set.
        /// </summary>
        private bool pressedOnDim;

        public event Action dimClick;

        public TutorialAdorner(UIElement adornedElement, FrameworkElement overlay, double cardWidth = 380)
            : base(adornedElement)
        {
            this.overlay = overlay;
            this.cardWidth = cardWidth;
            // Keeps Canvas offsets measured from the left edge, even if a right-to-left direction
            // would otherwise be inherited.
            FlowDirection = FlowDirection.LeftToRight;

            var dimBrush = new SolidColorBrush(Color.FromArgb(140, 0, 0, 0));
            // Frozen brushes can no longer change, so they can be shared freely.
            dimBrush.Freeze();
            var ringBrush = new SolidColorBrush(Color.FromRgb(0x38, 0x6C, 0xBF));
            ringBrush.Freeze();

            dim.Fill = dimBrush;
            // The dim handles clicks itself
            dim.IsHitTestVisible = true;
            dim.MouseLeftButtonDown += (sender, args) => pressedOnDim = true;
            dim.MouseLeftButtonUp += (sender, args) =>
            {
                if (!pressedOnDim) return;
                pressedOnDim = false;
                dimClick?.Invoke();
            };

            ring.BorderBrush = ringBrush;
            ring.BorderThickness = new Thickness(2);
            ring.CornerRadius = new CornerRadius(corner);
            ring.IsHitTestVisible = false;
            ring.Visibility = Visibility.Hidden;

            // A fixed width makes the card's measured height depend only on its content, and
            // calcCardPosition relies on that size.
            overlay.Width = cardWidth;

            // Adding order sets the z-order: the dim is at the bottom, the ring sits over the
            // hole, and the card is on top so it stays clickable over the dim.
            host.Children.Add(dim);
            host.Children.Add(ring);
            host.Children.Add(overlay);

            // The dim starts at the canvas origin
            Canvas.SetLeft(dim, 0);
            Canvas.SetTop(dim, 0);

            children = new VisualCollection(this);
            children.Add(host);
            IsHitTestVisible = true;
        }

        public void setSpotlight(Rect? rect)
        {
            // Example: (100, 50, 80, 30) becomes (94, 44, 92, 42), which is six pixels larger on
            // each side.
            spotlight = rect == null
                ? (Rect?)null
                : new Rect(rect.Value.X - padding, rect.Value.Y - padding, rect.Value.Width + gap, rect.Value.Height + gap);
            // Invalidating layout is what redraws the spotlight, because updateVisuals runs only
            // inside MeasureOverride.
            InvalidateMeasure();
            InvalidateArrange();
        }

        protected override int VisualChildrenCount => children.Count;

        protected override Visual GetVisualChild(int index) => children[index];

        protected override Size MeasureOverride(Size constraint)
        {
            // The adorner can be measured before the layer is arranged while its size is still zero
            var size = AdornedElement.RenderSize;
            // Falls back to the constraint, and any infinite dimension becomes zero so the dim
            // geometry and card placement stay finite.
            if (size.Width <= 0 || size.Height <= 0) size = constraint;
            if (double.IsInfinity(size.Width) || double.IsInfinity(size.Height))
            {
                size = new Size(double.IsInfinity(size.Width) ? 0 : size.Width, double.IsInfinity(size.Height) ? 0 : size.Height);
            }

            // Visuals are rebuilt on every measure pass, so any size change of the adorned element
            // moves the hole, ring and card.
            updateVisuals(size);

            host.Measure(size);
            return size;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            host.Arrange(new Rect(0, 0, finalSize.Width, finalSize.Height));
            return finalSize;
        }

        private void updateVisuals(Size size)
        {
            var bounds = new Rect(0, 0, size.Width, size.Height);

            Rect? box = null;
            if (spotlight != null)
            {
                // A spotlight fully outside the area yields Rect.Empty, whose width is negative
                // infinity. That case, and slivers of one pixel or less, fall back to a full dim.
                var clipped = Rect.Intersect(spotlight.Value, bounds);
                if (clipped.Width > 1 && clipped.Height > 1) box = clipped;
            }

            if (box != null)
            {
                // Exclude subtracts the rounded box from the full rectangle, so the hole has no
                // fill and clicks inside it do not land on the dim.
                var group = new CombinedGeometry(GeometryCombineMode.Exclude,
                    new RectangleGeometry(bounds),
                    new RectangleGeometry(box.Value, corner, corner));
                group.Freeze();
                dim.Data = group;

                ring.Visibility = Visibility.Visible;
                ring.Width = box.Value.Width;
                ring.Height = box.Value.Height;
                Canvas.SetLeft(ring, box.Value.X);
                Canvas.SetTop(ring, box.Value.Y);
            }
            else
            {
                var full = new RectangleGeometry(bounds);
                full.Freeze();
                dim.Data = full;
                ring.Visibility = Visibility.Hidden;
            }

            // The card is measured against the whole area first, because its position is chosen
            // from its DesiredSize.
            overlay.Measure(size);
            var desired = size;
            var cardSize = overlay.DesiredSize;
            var p = calcCardPosition(desired, cardSize, box);
            Canvas.SetLeft(overlay, p.X);
            Canvas.SetTop(overlay, p.Y);
        }

        // Tries below the element first, then above, then beside it, and stays inside the window
        private Point calcCardPosition(Size area, Size card, Rect? box)
        {
            if (box == null)
            {
                return new Point(Math.Max(0, (area.Width - card.Width) / 2), Math.Max(0, (area.Height - card.Height) / 2));
            }

            var b = box.Value;
            double top;
            // Example: with area 1000×700, card 380×200 and a box bottom of 86, 86+12+200 fits, so
            // top is 98. With box top 558 and bottom 600 it does not fit, and 558-12-200=346
            // places the card above.
            if (b.Bottom + gap + card.Height <= area.Height) top = b.Bottom + gap;
            else if (b.Top - gap - card.Height >= 0) top = b.Top - gap - card.Height;
            else
            {
                // When the card fits neither below nor above, it goes right of the box, then left
                // of it, top-aligned with the box and clamped. If both sides fail, it is centered
                // vertically.
                if (b.Right + gap + card.Width <= area.Width) return new Point(b.Right + gap, clamp(b.Top, 0, Math.Max(0, area.Height - card.Height)));
                if (b.Left - gap - card.Width >= 0) return new Point(b.Left - gap - card.Width, clamp(b.Top, 0, Math.Max(0, area.Height - card.Height)));
                top = Math.Max(0, (area.Height - card.Height) / 2);
            }

            // Aligns the card's right edge with the box's right edge inside the area; box right
            // 186 minus card width 380 gives -194, which clamps to 0.
            var left = clamp(b.Right - card.Width, 0, Math.Max(0, area.Width - card.Width));
            return new Point(left, clamp(top, 0, Math.Max(0, area.Height - card.Height)));
        }

        /// <summary>
        /// Callers always pass a max no smaller than min, since each max is Math.Max(0, ...) and
        /// each min is 0.
        /// </summary>
        private static double clamp(double value, double min, double max)
        {
            if (value < min) return min;
            if (value > max) return max;
            return value;
        }
    }
}
