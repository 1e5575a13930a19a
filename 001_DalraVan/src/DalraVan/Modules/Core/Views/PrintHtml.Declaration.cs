/*
 * Holds an HTML print template and the values to put into it. The constructor reads the template
 * from a file under the application base directory, or takes the argument as the HTML itself.
 * setSetting writes per-user Internet Explorer page-setup values (0.1 margins, empty header and
 * footer) and a browser emulation value for this executable. getBarCode turns text into a QR code
 * image returned as a base64 string.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using DalraVan.Modules.Core.Views;
using Microsoft.Win32;

namespace DalraVan.Modules.Core.Views;

public partial class PrintHtml : Border {
  public string pageTitle = "";
  public string pageSubTitle = "";
  public string rowDataTable = "";
  /// <summary>
  /// Each key is replaced as {{key}} by render, after the fixed placeholders.
  /// </summary>
  public Dictionary<string, string> vars = new();
  public string printHtml = "";

  public PrintHtml(string file, string type = "file") {
    InitializeComponent();
    // Any type other than "file" treats the argument as HTML text.
    if (type == "file") {
      var textReader = new System.IO.StreamReader(
          AppDomain.CurrentDomain.BaseDirectory + @"\" + file
          );
      printHtml = textReader.ReadToEnd();
    }
    else {
      printHtml = file;
    }
  }

  protected void setSetting() {
    var path = @"Software\Microsoft\Internet Explorer\PageSetup";
    var writable = true;

    // CreateSubKey opens the key, or creates it if it is missing, writable under
    // HKEY_CURRENT_USER.
    var key = Registry.CurrentUser.CreateSubKey(path, writable);

    key.SetValue("margin_bottom", 0.1);
    key.SetValue("margin_top", 0.1);
    key.SetValue("margin_right", 0.1);
    key.SetValue("margin_left", 0.1);
    key.SetValue("header", "");
    key.SetValue("footer", "");

    SetFeatureBrowserFeature("FEATURE_BROWSER_EMULATION", 9000);
  }

  static void SetFeatureBrowserFeature(string feature, uint value) {
    // Returns at design time, so the designer writes nothing to the registry.
    if (System.ComponentModel.LicenseManager.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime) return;

    // FeatureControl entries are keyed by the executable's file name, so the setting applies to
    // this process's program.
    var appName = System.IO.Path.GetFileName(System.Diagnostics.Process.GetCurrentProcess().MainModule!.FileName);

    Microsoft.Win32.Registry.SetValue(
        "HKEY_CURRENT_USER\\Software\\Microsoft\\Internet Explorer\\Main\\FeatureControl\\" + feature,
        appName,
        value,
        Microsoft.Win32.RegistryValueKind.DWord
        );
  }

  public static string getBarCode(string txt) {
    QRCoder.QRCodeGenerator qrGenerator = new QRCoder.QRCodeGenerator();
    // Q is the QR error-correction level, and 5 is the number of pixels per module in the image.
    QRCoder.QRCodeData qrCodeData = qrGenerator.CreateQrCode(txt, QRCoder.QRCodeGenerator.ECCLevel.Q);
    QRCoder.Base64QRCode qrCode = new QRCoder.Base64QRCode(qrCodeData);
    string qrCodeImageAsBase64 = qrCode.GetGraphic(5);
    return qrCodeImageAsBase64;
  }

}
