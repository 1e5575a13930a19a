/*
 * Provides an HTML editor control whose `html` dependency property, raw-markup text box and `web`
 * browser preview are kept in step. Typing in the text box rerenders the preview and, once the
 * control has loaded, writes the markup back to `html`. Switching tabs pulls the browser's current
 * DOM back into the text box. Printing takes the preview markup, turns comment markers into
 * Scriban loops, renders it with a QR code image, and loads the result into a second browser that
 * calls `window.print()`.
 */
using HandyControl.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using DalraVan.Modules.Core;
using QRCoder;
using Scriban;
using System.Collections.Generic;

namespace DalraVan.Modules.EmailTemplate.UserControls
{
    /// <summary>
    /// Interaction logic for EmailTemplateInput.xaml
    /// </summary>
    public partial class EmailTemplateInput : UserControl
    {
        /// <summary>
        /// Defaults to an empty string, which the `Loaded` handler treats as nothing to show.
        /// </summary>
        public static readonly DependencyProperty htmlProperty = DependencyProperty.Register("html", typeof(string), typeof(EmailTemplateInput), new PropertyMetadata(""));
        public string html
        {
            get { return (string)GetValue(htmlProperty); }
            set { SetValue(htmlProperty, value); }
        }

        /// <summary>
        /// Stays false until `Loaded` runs, so text changes during initialization are not written
        /// back into the `html` property.
        /// </summary>
        protected bool isLoad = false;
        public EmailTemplateInput()
        {
            InitializeComponent();

            this.Loaded += (sender, args) =>
            {
                // Copies a preset `html` value into the editor only when it is non-empty; setting
                // the text also triggers `html_change`, which refreshes the preview.
                if (html != "" && !(html is null))
                {
                    input_html.Text = html;
                }
                isLoad = true;
            };
        }

        private void html_change(object sender, TextChangedEventArgs e)
        {
            // An empty editor is replaced with a single space, so the browser is never given an
            // empty string.
            string str = input_html.Text == "" ? " " : input_html.Text;
            if (isLoad)
            {
                html = str;
            }
            web.NavigateToString(str);
        }

        private void select_change_tab(object sender, SelectionChangedEventArgs e)
        {
            // Takes the markup from the browser DOM; assigning it to the text box also raises
            // `html_change`.
            input_html.Text = getHtml();
            if (isLoad)
            {
                html = input_html.Text;
            }
        }

        public string getHtml()
        {
            // Uses `dynamic` to reach the COM document; it returns "" while no page is loaded.
            dynamic doc = web.Document;
            if (doc != null && doc.documentElement != null)
            {
                return doc.documentElement.InnerHtml;
            }
            return "";
        }
        public void setHtml(string html)
        {
            input_html.Text = html;
        }

        private void btn_print(object sender, RoutedEventArgs e)
        {
            string str = getHtml();
            if(str == "" )
            {
                return;
            }
            string date = Carbon.NowStr("yyyy-MM-dd");
            Dictionary<string,string> dt= new Dictionary<string, string>();
            str += "<script>window.print();</script>";
            // Converts comment markers into Scriban syntax. For example, `<!--for r in rows
            // forend-->` becomes `{{ for r in rows }}` and `<!--end-->` becomes `{{ end }}`, so
            // the markers stay invisible in a plain preview.
            str = str.Replace("<!--for", "{{ for").Replace("forend-->", "}}").Replace("<!--end-->", "{{ end }}");
            var template = Scriban.Template.Parse(str);
            var qrGenerator = new QRCodeGenerator();
            var qrCodeData = qrGenerator.CreateQrCode("The text which should be encoded.", QRCodeGenerator.ECCLevel.Q);
            var qrCode = new Base64QRCode(qrCodeData);
            // The template gets a single variable, `qrCode`, which holds the Base64 QR image at 5
            // pixels per module.
            var result = template.Render(new { qrCode = qrCode.GetGraphic(5) });
            print_web.NavigateToString(result);
        }

    }
}
