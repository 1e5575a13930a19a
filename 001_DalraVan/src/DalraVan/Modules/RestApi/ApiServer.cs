using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Network.Classes;
using Microsoft.Owin.Hosting;

namespace DalraVan.Modules.RestApi
{
    /// <summary>
    /// REST applies on a different port and does not release the main port.
    /// </summary>
    public static class ApiServer
    {
        private static IDisposable _server;

        public const int DefaultPort = 8063;
        public static int Port { get; private set; } = DefaultPort;

        /// <summary>It keeps the first address based on local IPv4; on the LAN, the other IPs are tried from Urls().</summary>
        public static string BaseUrl => IsRunning ? Urls().First() : null;

        /// <summary>Is it listening on all interfaces (accessible from the LAN)?</summary>
        public static bool ListeningOnAllInterfaces { get; private set; }

        public static bool IsRunning => _server != null;

        /// <summary>All URLs that can be opened on the LAN.</summary>
        public static List<string> Urls()
        {
            // When bound to localhost only, no LAN IPs are listed and the single localhost URL
            // below is returned instead.
            var ips = ListeningOnAllInterfaces ? LocalIPv4().ToList() : new List<string>();
            var urls = ips
                .OrderByDescending(ip => ip.StartsWith("192."))
                .Select(ip => $"http://{ip}:{Port}")
                .Distinct()
                .ToList();

            // This guarantees at least one URL, so BaseUrl's First() cannot throw while running.
            if (urls.Count == 0)
                urls.Add($"http://localhost:{Port}");
            return urls;
        }

        internal static IEnumerable<string> LocalIPv4()
        {
            var addresses = new List<string>();
            try
            {
                foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (nic.OperationalStatus != OperationalStatus.Up ||
                        nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                        continue;

                    foreach (var info in nic.GetIPProperties().UnicastAddresses)
                    {
                        if (info.Address.AddressFamily != AddressFamily.InterNetwork)
                            continue;
                        var ip = info.Address.ToString();
                        // Link-local 169.254.x.x addresses come from failed DHCP and are not
                        // reachable by other devices, so they are left out.
                        if (ip.StartsWith("169.254.") || IPAddress.IsLoopback(info.Address))
                            continue;
                        addresses.Add(ip);
                    }
                }
            }
            catch (Exception ex)
            {
                BugReport.LogError(ex);
            }
            return addresses;
        }

        /// <summary>listenOnAllInterfaces = start accepting on other devices on the LAN as well. It will work in its initial state (console).</summary>
        public static void Start(int port = DefaultPort, bool listenOnAllInterfaces = true)
        {
            // A second Start while running is ignored, even with another port; Stop must be called
            // first to change the port.
            if (IsRunning)
                return;

            Port = port;
            ListeningOnAllInterfaces = listenOnAllInterfaces;

            // To listen on all interfaces, the URL must be "http://+:port".
            var host = listenOnAllInterfaces ? "+" : "localhost";
            var url = $"http://{host}:{port}/";

            try
            {
                _server = WebApp.Start<ApiStartup>(url);
                // The firewall rule is only attempted after the listener actually bound to all
                // interfaces.
                EnsureFirewall();
            }
            catch (Exception ex)
            {
                // If listening on all interfaces is not allowed (ACL error), fall back to localhost only.
                try
                {
                    // The fallback binds to localhost only; if it also fails, the original
                    // exception is rethrown to the caller.
                    _server = WebApp.Start<ApiStartup>($"http://localhost:{port}/");
                    ListeningOnAllInterfaces = false;
                }
                catch (Exception fallbackEx)
                {
                    BugReport.LogError(fallbackEx);
                    throw;
                }

                // The first error is logged only after the fallback succeeds, so the caller sees
                // no exception but LAN access is off.
                BugReport.LogError(ex);
            }
        }

        /// <summary>
        /// Isolates the opening of this port on the firewall; if denied, it doesn't reset the REST itself.
        /// </summary>
        private static void EnsureFirewall()
        {
            if (!ListeningOnAllInterfaces) // Only when accepting incoming network connections
                return;

            try
            {
                NetFirewallChecker.ensureApiPort(Port);
            }
            catch (Exception ex)
            {
                BugReport.LogError(ex);
            }
        }

        /// <summary>
        /// The deepest/detailed part of an error message (e.g. the lack of an ICU library).
        /// </summary>
        public static string describe(Exception ex)
        {
            // The chain is walked to the innermost exception, because the outer message from
            // WebApp.Start is usually generic.
            var root = ex;
            while (root.InnerException != null)
                root = root.InnerException;

            var msg = root.Message;
            if (root is System.IO.FileNotFoundException || root is System.IO.FileLoadException)
                msg += " (فایل مورد نیاز کنار برنامه نیست)";
            return msg;
        }

        public static void Stop()
        {
            if (_server != null)
            {
                _server.Dispose();
                _server = null;
                // Reset so Urls() reports no LAN addresses after a stop.
                ListeningOnAllInterfaces = false;
            }
        }
    }
}
