// Stand-in for the unserved VirtualizingWrapPanel library: only the members DalraVan calls.
using System.Windows;
using System.Windows.Controls;

namespace WpfToolkit.Controls
{
    /// <summary>
    /// An ItemsControl that scrolls its items vertically: its template is a ScrollViewer (no
    /// horizontal scrolling, so a wrapping panel gets a width to wrap at) around the items, and its
    /// default panel is a VirtualizingStackPanel.
    /// </summary>
    public class VirtualizingItemsControl : ItemsControl
    {
        static VirtualizingItemsControl()
        {
            // Its own style key, so ItemsControl's theme style (a template without a ScrollViewer)
            // does not replace the default template below.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(VirtualizingItemsControl), new FrameworkPropertyMetadata(typeof(VirtualizingItemsControl)));

            var panel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(VirtualizingStackPanel)));
            panel.Seal();
            ItemsPanelProperty.OverrideMetadata(typeof(VirtualizingItemsControl), new FrameworkPropertyMetadata(panel));

            var scrollViewer = new FrameworkElementFactory(typeof(ScrollViewer));
            scrollViewer.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
            scrollViewer.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
            scrollViewer.SetValue(ScrollViewer.CanContentScrollProperty, true);
            scrollViewer.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
            var template = new ControlTemplate(typeof(VirtualizingItemsControl)) { VisualTree = scrollViewer };
            template.Seal();
            TemplateProperty.OverrideMetadata(typeof(VirtualizingItemsControl), new FrameworkPropertyMetadata(template));
        }
    }
}
