/*
 * Shows the date picker's value in its template text box as Persian-formatted text, "yyyy-MM-dd
 * HH:mm:ss", formatted by Carbon, or as an empty box when no date is selected.
 */
using DalraVan.Modules.Core;
using System.Windows;
using System.Windows.Controls;
using Hand = HandyControl.Controls;

namespace DalraVan.Modules.HandyCenter.Controls
{
    public class PersianDateTimePickerC : Hand.PersianDateTimePicker
    {
        private const string ElementTextBox = "PART_TextBox";

        public override void OnApplyTemplate()
        {
            // Read before base.OnApplyTemplate, and the text box is then rewritten from this
            // value.
            var selected = SelectedDateTime;
            base.OnApplyTemplate();

            var textBox = GetTemplateChild(ElementTextBox) as HandyControl.Controls.WatermarkTextBox;
            if (!selected.HasValue)
            {
                textBox!.Text = "";
                return;
            }
            textBox!.Text = Carbon.convertToPersionFormat(selected.Value, "yyyy-MM-dd HH:mm:ss");
        }
    }
}
