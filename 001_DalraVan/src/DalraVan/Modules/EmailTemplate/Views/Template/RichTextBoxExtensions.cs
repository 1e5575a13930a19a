/*
 * Extension that inserts any Inline at a RichTextBox caret. If the caret is inside a Run, that Run
 * is split into two Runs with the same local formatting, and the new inline goes between them. If
 * the caret is in a paragraph but not in a Run, the inline goes after the preceding inline or at
 * the paragraph start. Otherwise a new paragraph holding the inline is appended. The box is then
 * refocused.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DalraVan.Modules.EmailTemplate.Views.Template
{
    public static class RichTextBoxExtensions
    {
        // عنصر را در محل نشانگر متن درج می‌کند
        public static void InsertInline(this RichTextBox rtb, Inline inline)
        {
            TextPointer caret = rtb.CaretPosition;
            // Moves to the nearest valid insertion position so that Parent and the offset below
            // refer to real content.
            caret = caret.GetInsertionPosition(LogicalDirection.Forward);
            Run run = caret.Parent as Run;
            if (run != null)
            {
                // Number of run characters before the caret; for example, a caret after "ab" in
                // "abcd" gives before "ab" and after "cd".
                int offset = caret.GetTextRunLength(LogicalDirection.Backward);
                string text = run.Text;
                string before = text.Substring(0, offset);
                string after = text.Substring(offset);
                InlineCollection inlines = run.SiblingInlines;
                Run beforeRun = new Run(before);
                Run afterRun = new Run(after);
                CopyFormatting(run, beforeRun);
                CopyFormatting(run, afterRun);
                inlines.InsertBefore(run, beforeRun);
                inlines.InsertAfter(beforeRun, inline);
                inlines.InsertAfter(inline, afterRun);
                // The original run is removed last because the halves and the inline are
                // positioned relative to it.
                inlines.Remove(run);
                rtb.CaretPosition = inline.ElementEnd;
            }
            else if (caret.Paragraph != null)
            {
                Inline previous = caret.GetAdjacentElement(LogicalDirection.Backward) as Inline;
                if (previous != null)
                {
                    caret.Paragraph.Inlines.InsertAfter(previous, inline);
                }
                else
                {
                    Inline first = caret.Paragraph.Inlines.FirstInline;
                    if (first != null)
                    {
                        caret.Paragraph.Inlines.InsertBefore(first, inline);
                    }
                    else
                    {
                        caret.Paragraph.Inlines.Add(inline);
                    }
                }
                rtb.CaretPosition = inline.ElementEnd;
            }
            else
            {
                // The caret is not moved in this branch.
                Paragraph paragraph = new Paragraph(inline);
                rtb.Document.Blocks.Add(paragraph);
            }
            rtb.Focus();
        }

        private static void CopyFormatting(Run source, Run target)
        {
            LocalValueEnumerator values = source.GetLocalValueEnumerator();
            while (values.MoveNext())
            {
                LocalValueEntry entry = values.Current;
                // Text is skipped because each half gets its own text, and read-only properties
                // cannot be set.
                if (entry.Property != Run.TextProperty && !entry.Property.ReadOnly)
                {
                    target.SetValue(entry.Property, entry.Value);
                }
            }
        }
    }
}
