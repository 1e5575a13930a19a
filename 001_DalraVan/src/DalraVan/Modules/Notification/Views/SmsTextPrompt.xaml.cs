/*
 * Shows a small dialog that asks for one line of text. The constructor fills the title and initial
 * value. On OK, the trimmed text is checked and, if non-empty, passed to the callback after the
 * dialog closes.
 */
using DalraVan.Modules.Core.Classes;
using HandyControl.Controls;
using HandyControl.Interactivity;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.Notification.Views
{
    /// <summary>
    /// پنجره‌ کوچک دریافت یک متن از کاربر (مثلاً برای نوشتن یک پیام به‌صورت دستی).
    /// </summary>
    public partial class SmsTextPrompt : Border
    {
        /// <summary>
        /// Invoked only from btn_ok_click, and only when the trimmed text is non-empty.
        /// </summary>
        private readonly Action<string> callback;

        public SmsTextPrompt(string title, Action<string> callback, string value = "")
        {
            InitializeComponent();

            box_title.title = title;
            input_text.Text = value;
            this.callback = callback;

            // Focus is set on Loaded because the text box cannot take keyboard focus before the
            // dialog is shown.
            Loaded += (s, e) => input_text.Focus();
        }

        public static void Show(string title, Action<string> callback, string value = "")
        {
            Dialog.Show(new SmsTextPrompt(title, callback, value));
        }

        private void btn_ok_click(object sender, RoutedEventArgs e)
        {
            var text = (input_text.Text ?? "").Trim();

            // Whitespace-only input counts as empty: a required-field message built from the title
            // is shown and the dialog stays open.
            if (text == "")
            {
                MessageBoxC.Show(box_title.title + " الزامی می باشد", null, 0);
                return;
            }

            // The dialog closes first and the callback runs afterward, so the callback sees the
            // prompt already dismissed.
            ControlCommands.Close.Execute(this, this);
            callback(text);
        }
    }
}
