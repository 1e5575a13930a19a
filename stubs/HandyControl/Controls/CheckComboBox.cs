// Stand-in for the unserved HandyControl library: only the members DalraVan calls.
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace HandyControl.Controls
{
    /// <summary>A drop-down list of check boxes (multiple selection); PART_Text shows the chosen
    /// items, PART_Clear (shown when ShowClearButton) clears them.</summary>
    public class CheckComboBox : ListBox
    {
        /// <summary>
        /// Selected items appear only as one line of joined text in this stub, which HandyControl's
        /// CheckComboBox instead shows as separate tags.
        /// </summary>
        private TextBlock text;
        private ButtonBase clearButton;

        static CheckComboBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CheckComboBox), new FrameworkPropertyMetadata(typeof(CheckComboBox)));
        }

        public CheckComboBox()
        {
            SelectionMode = SelectionMode.Multiple;
        }

        public static readonly DependencyProperty ShowClearButtonProperty = DependencyProperty.Register(
            nameof(ShowClearButton), typeof(bool), typeof(CheckComboBox), new PropertyMetadata(false));

        public bool ShowClearButton
        {
            get => (bool)GetValue(ShowClearButtonProperty);
            set => SetValue(ShowClearButtonProperty, value);
        }

        public override void OnApplyTemplate()
        {
            if (clearButton != null) clearButton.Click -= clearButton_Click;
            base.OnApplyTemplate();
            text = GetTemplateChild("PART_Text") as TextBlock;
            clearButton = GetTemplateChild("PART_Clear") as ButtonBase;
            if (clearButton != null) clearButton.Click += clearButton_Click;
            ShowSelection();
        }

        private void clearButton_Click(object sender, RoutedEventArgs e) => SelectedItems.Clear();

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            ShowSelection();
        }

        private void ShowSelection()
        {
            if (text == null) return;
            text.Text = string.Join("، ", SelectedItems.Cast<object>().Select(item =>
                string.IsNullOrEmpty(DisplayMemberPath) ? item : item?.GetType().GetProperty(DisplayMemberPath)?.GetValue(item)));
        }
    }
}
