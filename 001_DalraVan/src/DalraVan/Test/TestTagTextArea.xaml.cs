/*
 * Test page for a rich text editor with variable tags. Each tag is a rounded black chip showing
 * {name}, built as a TextBlock inside a Border inside an InlineUIContainer and appended to the
 * caret's paragraph. A preview mouse handler hit-tests clicks and swallows those that land on a
 * chip. GetVariable_Click turns the document back into text, paragraph by paragraph.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace DalraVan.Test
{
    public partial class TestTagTextArea : Page
    {
        public TestTagTextArea()
        {
            InitializeComponent();
            rtbEditor.PreviewMouseLeftButtonDown += RtbEditor_PreviewMouseLeftButtonDown;
        }

        private void RtbEditor_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var pos = e.GetPosition(rtbEditor);
            var hit = VisualTreeHelper.HitTest(rtbEditor, pos);
            if (hit == null) return;

            // گیر کردن تگ در حالت ادیتور
            var dobj = hit.VisualHit;
            var tagBorder = FindParent<Border>(dobj);
            // A Border whose parent is an InlineUIContainer and whose child is a TextBlock matches
            // the chip built in AddVariableTag. Marking the event handled stops the editor from
            // acting on the click.
            if (tagBorder?.Parent is InlineUIContainer && tagBorder.Child is TextBlock)
            {
                e.Handled = true;
                return;
            }

            // جدا کردن تگ
            if (dobj is TextBlock tb)
            {
                MessageBox.Show("ddd");
            }
        }

        /// <summary>
        /// Walks up the visual tree starting from the element itself, and returns the first match,
        /// or null once the root is passed.
        /// </summary>
        private static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            while (child != null)
            {
                if (child is T tChild) return tChild;
                child = VisualTreeHelper.GetParent(child);
            }
            return null;
        }


        private void AddVariable_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtVariable.Text)) return;
            AddVariableTag(txtVariable.Text);
            txtVariable.Clear();
        }

        private void AddVariableTag(string varName)
        {
            var rtb = rtbEditor;
            // Text carries the braces, while Tag keeps the bare name.
            var tb = new TextBlock
            {
                Text = "{" + varName + "}",
                Background = Brushes.Black,
                Foreground = Brushes.White,
                Padding = new Thickness(6, 3, 6, 3),
                Margin = new Thickness(2, 0, 2, 0),
                FontWeight = FontWeights.Medium,
                Tag = varName
            };
            tb.IsHitTestVisible = true;
            tb.Focusable = false;

            // The Border repeats the TextBlock's background and padding. With the 2 px margin
            // added, the text sits 14 px from each side and 6 px from the top and bottom.
            var border = new Border
            {
                Background = tb.Background,
                CornerRadius = new CornerRadius(12),
                Padding = tb.Padding,
                Child = tb
            };

            var uiContainer = new InlineUIContainer(border);
            rtb.InsertInline(uiContainer);
        }

        private void GetVariable_Click(object sender, RoutedEventArgs e)
        {
            var result = new StringBuilder();

            foreach (var block in rtbEditor.Document.Blocks)
            {
                if (block is Paragraph para)
                {
                    foreach (var inline in para.Inlines)
                    {
                        if (inline is InlineUIContainer uiContainer &&
                            uiContainer.Child is Border border &&
                            border.Child is TextBlock tb)
                        {
                            result.Append(tb.Text);
                        }
                        else if (inline is Run run)
                        {
                            result.Append(run.Text);
                        }
                    }

                    // Each paragraph ends with a line break. A paragraph holding "Hi " and a chip
                    // for x yields "Hi {x}" plus a newline, and other inline kinds add nothing.
                    result.AppendLine();
                }
            }

            System.Windows.MessageBox.Show(result.ToString());
        }
    }

    public static class RichTextBoxExtensions_BK
    {
        public static void InsertInline(this RichTextBox rtb, Inline inline)
        {
            TextPointer caret = rtb.CaretPosition;
            // If the caret is not in a paragraph, a new one is added to the document. Either way,
            // the inline goes to the end of the paragraph, not at the caret.
            Paragraph paragraph = caret.Paragraph ?? new Paragraph();
            if (caret.Paragraph == null)
                rtb.Document.Blocks.Add(paragraph);

            paragraph.Inlines.Add(inline);
            // The caret moves past the inline, so the next insert follows it.
            rtb.CaretPosition = paragraph.ContentEnd;
            rtb.Focus();
        }
    }
}
