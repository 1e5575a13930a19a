using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Windows;

using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.RestApi;

using Dapper;
using HandyControl.Tools;
using Environment = System.Environment;

namespace DalraVan;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
    public App()
    {
        Exit += OnExit;

        // اولویت با TLS 1.2/1.1 + fallback TLS 1.0 در .NET 4.x
        // تا اگر درگاه بانک فقط TLS1.0 داشت هم کار کند.
        try
        {
            // The OR keeps whatever protocols are already enabled and adds TLS 1.1 and 1.2 on top.
            System.Net.ServicePointManager.SecurityProtocol |=
                System.Net.SecurityProtocolType.Tls11 |
                System.Net.SecurityProtocolType.Tls12;
        }
        catch
        {
            // در صورت ناسازگاری پلتفرم، اجازه بده همان مقدار پیش‌فرض بماند
        }
        // Only certificates with no policy errors are accepted for outgoing HTTPS calls.
        System.Net.ServicePointManager.ServerCertificateValidationCallback = (_, _, _, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
        System.Net.ServicePointManager.CheckCertificateRevocationList = false;

        // Must be registered before any Dapper query maps a DateOnly column.
        SqlMapper.AddTypeHandler(new DateOnlyCTypeHandler());
        new BugReport().Start();
        ConfigHelper.Instance.SetLang("fa");
    }

    /// <summary>
    /// The API server is stopped first so its port is released, then the process is forced to end,
    /// which also stops background timers and tasks.
    /// </summary>
    private void OnExit(object sender, ExitEventArgs e)
    {
        // بستن سرور API تا پورت آزاد شود.
        try { ApiServer.Stop(); }
        catch { }
        Environment.Exit(0);
    }
}
