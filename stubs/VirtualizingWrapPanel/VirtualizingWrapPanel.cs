// Stand-in for the unserved VirtualizingWrapPanel library: only the members DalraVan calls.
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WpfToolkit.Controls
{
    /// <summary>
    /// Lays the items out left to right, starting a new row when the next one does not fit in the
    /// width. Every item gets its container through the ItemContainerGenerator (none are skipped),
    /// and each row is as high as its highest item.
    /// </summary>
    public class VirtualizingWrapPanel : VirtualizingPanel
    {
        protected override Size MeasureOverride(Size availableSize)
        {
            realizeAll();
            foreach (UIElement child in InternalChildren)
                child.Measure(new Size(availableSize.Width, double.PositiveInfinity));
            return layout(availableSize.Width, false);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            layout(finalSize.Width, true);
            return finalSize;
        }

        /// <summary>Makes a container for every item, keeping InternalChildren in item order.</summary>
        void realizeAll()
        {
            var children = InternalChildren; // also makes the ItemContainerGenerator ready
            var owner = ItemsControl.GetItemsOwner(this);
            if (owner == null) return;
            int count = owner.Items.Count;
            IItemContainerGenerator generator = ItemContainerGenerator;
            if (count > 0)
            {
                using (generator.StartAt(generator.GeneratorPositionFromIndex(0), GeneratorDirection.Forward, true))
                {
                    for (int i = 0; i < count; i++)
                    {
                        var child = (UIElement)generator.GenerateNext(out bool isNew);
                        if (i < children.Count && children[i] == child) continue;
                        if (!isNew && children.Contains(child)) RemoveInternalChildRange(children.IndexOf(child), 1);
                        if (i < children.Count) InsertInternalChild(i, child);
                        else AddInternalChild(child);
                        if (isNew) generator.PrepareItemContainer(child);
                    }
                }
            }
            // Containers left over from items that are gone.
            if (children.Count > count) RemoveInternalChildRange(count, children.Count - count);
        }

        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            // Added items get their containers at the next measure; removed ones lose theirs here.
            if (args.ItemUICount == 0) return;
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                    RemoveInternalChildRange(args.Position.Index, args.ItemUICount);
                    break;
                case NotifyCollectionChangedAction.Move:
                    RemoveInternalChildRange(args.OldPosition.Index, args.ItemUICount);
                    break;
            }
        }

        /// <summary>Places the measured children in rows and returns the size taken.</summary>
        Size layout(double width, bool arrange)
        {
            double x = 0, top = 0, rowHeight = 0, rowsWidth = 0;
            var children = InternalChildren;
            int rowStart = 0;
            for (int i = 0; i <= children.Count; i++)
            {
                Size size = i < children.Count ? children[i].DesiredSize : Size.Empty;
                bool endOfRow = i == children.Count || (x > 0 && x + size.Width > width);
                if (endOfRow)
                {
                    if (arrange)
                    {
                        double left = 0;
                        for (int j = rowStart; j < i; j++)
                        {
                            children[j].Arrange(new Rect(left, top, children[j].DesiredSize.Width, rowHeight));
                            left += children[j].DesiredSize.Width;
                        }
                    }
                    rowsWidth = Math.Max(rowsWidth, x);
                    top += rowHeight;
                    x = rowHeight = 0;
                    rowStart = i;
                    if (i == children.Count) break;
                }
                x += size.Width;
                rowHeight = Math.Max(rowHeight, size.Height);
            }
            return new Size(double.IsInfinity(width) ? rowsWidth : Math.Min(width, rowsWidth), top);
        }
    }
}
