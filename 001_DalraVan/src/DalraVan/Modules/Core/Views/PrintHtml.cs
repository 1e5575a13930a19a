/*
 * Fills the print template and writes the result to print.html, adding a script that calls
 * print(). About 300 ms later it closes the control and opens that file in the browser.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DalraVan.Modules.Core.Classes;
using System.Text.Json;
using HandyControl.Data;
using HandyControl.Interactivity;

namespace DalraVan.Modules.Core.Views;

public partial class PrintHtml : Border {
  public void render(bool print = true) {
    setSetting();

    string final_html = printHtml;

    final_html = final_html.Replace("{{page_title}}", pageTitle);
    final_html = final_html.Replace("{{page_subtitle}}", pageSubTitle);
    final_html = final_html.Replace("{{row_data_table}}", rowDataTable);
    // Both {{style}} and [[style]] get the stylesheet; style() reads the file again on each call.
    final_html = final_html.Replace("{{style}}", style());
    final_html = final_html.Replace("[[style]]", style());

    // Entries in vars are replaced after the fixed placeholders, in dictionary order.
    foreach (var @var in vars) {
      final_html = final_html.Replace("{{" + @var.Key + "}}", @var.Value);
    }

    print = true;
    if (print) {
      final_html += " <script> print() </script>";
    }

    FileSystem.putContents("print.html", final_html, false);

    // After a 300 ms delay, the close and open run on the control's dispatcher thread, with the
    // close first.
    Task.Delay(TimeSpan.FromMilliseconds(300)).ContinueWith(task => {
      Dispatcher.Invoke(() => {
        ControlCommands.Close.Execute(this, this);
        FileSystem.openWeb(FileSystem.path("print.html"));
      });
    });
  }

  public string style() {
    // The stylesheet path is fixed under the application base directory.
    var textReader = new System.IO.StreamReader(
        AppDomain.CurrentDomain.BaseDirectory + @"\" + @"Modules\Core\Assets\print.css"
        );
    return textReader.ReadToEnd();
  }

  private void btn_print(object sender, RoutedEventArgs e) {
    render();
  }
}
