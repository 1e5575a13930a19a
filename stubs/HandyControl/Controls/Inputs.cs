// Stand-in for the unserved HandyControl library: only the members DalraVan calls.
using System.Windows;

namespace HandyControl.Controls
{
    /// <summary>A TextBox whose template shows InfoElement.Title and InfoElement.Placeholder.</summary>
    public class TextBox : System.Windows.Controls.TextBox
    {
        static TextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TextBox), new FrameworkPropertyMetadata(typeof(TextBox)));
        }
    }

    /// <summary>The text box inside PersianDateTimePicker (template part PART_TextBox).</summary>
    public class WatermarkTextBox : System.Windows.Controls.TextBox
    {
        static WatermarkTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WatermarkTextBox), new FrameworkPropertyMetadata(typeof(WatermarkTextBox)));
        }
    }

    /// <summary>A ComboBox whose template shows InfoElement.Title and InfoElement.Placeholder.</summary>
    public class ComboBox : System.Windows.Controls.ComboBox
    {
        static ComboBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ComboBox), new FrameworkPropertyMetadata(typeof(ComboBox)));
        }
    }

    public class TabControl : System.Windows.Controls.TabControl
    {
    }

    public class TabItem : System.Windows.Controls.TabItem
    {
    }
}
